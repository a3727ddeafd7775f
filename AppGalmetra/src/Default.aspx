<%@ Page Language="C#" %>
<% Response.Redirect("CustomDirectories.aspx"); %>
