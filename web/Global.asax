<%@ Application Language="C#" %>
<script runat="server">
    // Starts the site's trace file (App.trc under ExePath) that DBConnection.AddToLog appends to.
    void Application_Start(object sender, EventArgs e)
    {
        DBConnection.initLogFile();
    }
</script>
