<%@ Control Language="C#" AutoEventWireup="true" Inherits="Header" %>
<div class="header">
    <asp:Label ID="lblWinName" runat="server" Font-Bold="true" Font-Size="X-Large" />
</div>
