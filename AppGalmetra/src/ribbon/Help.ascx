<%@ Control Language="C#" %>
<a href="Manual.aspx">Manual</a> |
<a href="Support.aspx">Support</a>
