<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="../AppGalmetra.aspx.cs" Inherits="App_Galmetra.AppGalmetra" %>
