<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="GetDirectoryMessage.aspx.cs" Inherits="App_Galmetra.PhonePages.GetDirectoryMessage" %>
