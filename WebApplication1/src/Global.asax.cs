/*
 * Handles the ASP.NET application start event, but its handler does no setup.
 */
using System;
using System.Web;

namespace WebApplication1
{
    public class Global : System.Web.HttpApplication
    {

        protected void Application_Start(object sender, EventArgs e)
        {

        }
    }
}
