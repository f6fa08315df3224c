/*
 * Sets a new Page as the root visual at startup. When no debugger is attached, it marks any
 * unhandled exception as handled, so the application keeps running, and reports the exception to
 * the hosting browser page by evaluating a script that throws a JavaScript Error.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace AngelsAndDemons
{
    public partial class App : Application
    {

        public App()
        {
            this.Startup += this.OnStartup;
            this.Exit += this.OnExit;
            this.UnhandledException += this.Application_UnhandledException;

            InitializeComponent();
        }

        private void OnStartup(object sender, StartupEventArgs e)
        {
            this.RootVisual = new Page();
        }

        private void OnExit(object sender, EventArgs e)
        {
        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // With a debugger attached, the exception stays unhandled so the debugger can stop on
            // it.
            if (!System.Diagnostics.Debugger.IsAttached)
            {
                e.Handled = true;
                // Any failure while reporting, such as having no browser host, is swallowed.
                try
                {
                    String errorMsg = e.ExceptionObject.Message + "\\n" + e.ExceptionObject.StackTrace;
                    // Escapes quotes and CRLF so the text fits inside the double-quoted JavaScript
                    // string literal built below.
                    errorMsg = errorMsg.Replace("\"", "\\\"").Replace("\r\n", "\\n");
                    System.Windows.Browser.HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight 2 Application: " + errorMsg + "\");");
                }
                catch (Exception)
                { }
            }
        }
    }
}
