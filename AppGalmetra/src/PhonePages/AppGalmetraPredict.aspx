<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="../AppGalmetraPredict.aspx.cs" Inherits="App_Galmetra.AppGalmetraPredict" %>
