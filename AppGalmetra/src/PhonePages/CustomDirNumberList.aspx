<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="../CustomDirNumberList.aspx.cs" Inherits="App_Galmetra.CustomDirNumberList" %>
