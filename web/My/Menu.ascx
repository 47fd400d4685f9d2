<%@ Control Language="C#" AutoEventWireup="true" Inherits="My.Menu" %>
<asp:Menu ID="mnuSecurePrint" runat="server" Orientation="Horizontal" StaticMenuItemStyle-HorizontalPadding="8px">
    <Items>
        <asp:MenuItem NavigateUrl="~/default.aspx" Text="Home" Value="Home" />
        <asp:MenuItem NavigateUrl="~/UserPreferences.aspx" Text="User Preferences" Value="UserPreferences" />
    </Items>
</asp:Menu>
