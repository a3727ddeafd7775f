<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="../UserMenu.aspx.cs" Inherits="App_Galmetra.UserMenu" %>
