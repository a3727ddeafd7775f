<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="../AppGalmetraMenu.aspx.cs" Inherits="App_Galmetra.AppGalmetraMenu" %>
