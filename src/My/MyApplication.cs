/*
 * Starts the program under Visual Basic's application framework. Main runs the single
 * MyApplication held by MyProject, and the framework then calls OnCreateMainForm to make Form1 the
 * main form.
 */
using System;
using Microsoft.VisualBasic.ApplicationServices;

namespace Sys.My {
    // The start of the program, as Visual Basic's application framework gives it.
    internal class MyApplication : WindowsFormsApplicationBase {

        [STAThread]
        internal static void Main(string[] args) {
            MyProject.Application.Run(args);
        }

        protected override void OnCreateMainForm() {
            MainForm = new Form1();
        }
    }

    internal static class MyProject {

        private static MyApplication application;

        internal static MyApplication Application {
            get {
                // The instance is created on first read, so every later read gets the same one.
                if (application == null) {
                    application = new MyApplication();
                }
                return application;
            }
        }
    }
}
