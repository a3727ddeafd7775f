<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="../AppGalmetraService.aspx.cs" Inherits="App_Galmetra.AppGalmetraService" %>
