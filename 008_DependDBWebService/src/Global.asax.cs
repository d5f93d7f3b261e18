/*
 * Handles ASP.NET application events. The only real work is supplying custom output-cache keys:
 * one built from the query parameters and one from the raw URL. Every other event handler is
 * empty.
 */
using System;
using System.Reflection;

using log4net;

using System.Web;
using System.Text;

namespace DependDB.WebService
{
  public class Global : System.Web.HttpApplication
  {
    /// <summary>
    /// Logger named after the Global type.
    /// </summary>
    private static readonly ILog s_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    protected void Application_Start(object sender, EventArgs e)
    {
    }

    protected void Session_Start(object sender, EventArgs e)
    {
    }

    protected void Application_BeginRequest(object sender, EventArgs e)
    {
    }

    protected void Application_AuthenticateRequest(object sender, EventArgs e)
    {
    }

    protected void Application_Error(object sender, EventArgs e)
    {
    }

    protected void Session_End(object sender, EventArgs e)
    {
    }

    protected void Application_End(object sender, EventArgs e)
    {
    }

    public override string GetVaryByCustomString(HttpContext context, string custom)
    {
      // Lower-casing lets "QueryParams" or "RAWURL" match too.
      switch (custom.ToLowerInvariant ())
      {
        case "queryparams":
          // Each key and value in request order, URL-encoded and separated as in a query string, so
          // a=1&b=23 and a=12&b=3 give different strings and cache entries.
          StringBuilder builder = new StringBuilder();
          // A request with no query parameters adds nothing, so all such requests share the empty
          // key.
          for (int i = 0; i < context.Request.QueryString.Count; i++)
            builder.Append (HttpUtility.UrlEncode (context.Request.QueryString.GetKey (i))).Append ('=').Append (HttpUtility.UrlEncode (context.Request.QueryString[i])).Append ('&');
          return builder.ToString ();

        case "rawurl":
          // Logged at Info on every lookup. The key is the raw URL, so differing paths and query
          // strings give separate entries.
          s_log.InfoFormat("Varying '{0}': {1}", custom, context.Request.RawUrl);
          return context.Request.RawUrl;

        default:
          // Unrecognised names fall back to the base HttpApplication handling.
          return base.GetVaryByCustomString(context, custom);
      }
    }
  }
}
