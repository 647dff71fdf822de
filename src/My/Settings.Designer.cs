using Microsoft.VisualBasic;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Configuration;
using System.Diagnostics;

namespace Sys.My {
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    internal sealed class MySettings : ApplicationSettingsBase {

        private static MySettings defaultInstance = (MySettings)SettingsBase.Synchronized(new MySettings());

        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        static void AutoSaveSettings(object sender, EventArgs e) {
            if (MyProject.Application.SaveMySettingsOnExit) {
                MySettingsProperty.Settings.Save();
            }
        }

        private static bool addedHandler;

        private static object addedHandlerLockObject = new object();

        public static MySettings Default {
            get {
                if (!addedHandler) {
                    lock (addedHandlerLockObject) {
                        if (!addedHandler) {
                            MyProject.Application.Shutdown += AutoSaveSettings;
                            addedHandler = true;
                        }
                    }
                }
                return defaultInstance;
            }
        }

        [DebuggerNonUserCode()]
        public MySettings() {
        }
    }

    [HideModuleName(), DebuggerNonUserCode()]
    static internal class MySettingsProperty {

        [HelpKeyword("My.Settings")]
        static internal MySettings Settings {
            get {
                return MySettings.Default;
            }
        }
    }
}
