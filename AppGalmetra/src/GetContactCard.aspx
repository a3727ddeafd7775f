<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="GetContactCard.aspx.cs" Inherits="App_Galmetra.GetContactCard" %>
