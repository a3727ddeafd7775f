<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DisplayPhoto.aspx.cs" Inherits="App_Galmetra.DisplayPhoto" %>
