// Stand-in for Windows (IIS) authentication: takes the signed-in DOMAIN\user from an HTTP Basic Authorization header.
using System;
using System.Security.Principal;
using System.Text;
using System.Web;

public class BasicSignInModule : IHttpModule
{
    public void Init(HttpApplication app)
    {
        app.AuthenticateRequest += OnAuthenticateRequest;
    }

    private static void OnAuthenticateRequest(object sender, EventArgs e)
    {
        HttpContext context = ((HttpApplication)sender).Context;
        string header = context.Request.Headers["Authorization"];
        string name = "";
        if (header != null && header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
        {
            string pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
            int colon = pair.IndexOf(':');
            // The password after the colon is never checked, whereas real Windows authentication
            // verifies the credentials.
            name = colon < 0 ? pair : pair.Substring(0, colon);
        }
        if (name == "")
        {
            context.Response.StatusCode = 401;
            context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"Windows\"");
            ((HttpApplication)sender).CompleteRequest();
            return;
        }
        context.User = new GenericPrincipal(new GenericIdentity(name, "Basic"), new string[0]);
    }

    public void Dispose()
    {
    }
}
