<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Logoff.aspx.cs" Inherits="App_Galmetra.Logoff" %>
<!DOCTYPE html>
<html><body><form id="Form1" runat="server"></form></body></html>
