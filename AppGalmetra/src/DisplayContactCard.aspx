<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DisplayContactCard.aspx.cs" Inherits="App_Galmetra.DisplayContactCard" %>
