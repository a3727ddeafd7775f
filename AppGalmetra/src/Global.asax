<%@ Application Codebehind="Global.asax.cs" Inherits="App_Galmetra.Global" Language="C#" %>
