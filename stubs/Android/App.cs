// Stand-in for Mono.Android (Android.App, Android.Content, Android.OS, Android.Views and the rest that
// MainActivity uses), which NuGet does not serve: the members the app calls, with Android's constant values,
// acting on the stand-in Device instead of a phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Stubs;

namespace Android
{
    public static class Resource
    {
        public static class Drawable
        {
            public const int IcDialogAlert = 17301543;
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label;
        public bool MainLauncher;
        public ConfigChanges ConfigurationChanges;
        public ScreenOrientation ScreenOrientation;
    }

    public class Activity : Context
    {
        internal readonly List<View> Views = new List<View>();
        public readonly HashSet<WindowFeatures> Features = new HashSet<WindowFeatures>();

        /// <summary>
        /// Gives the activity itself, unlike Android, where ApplicationContext is the app's
        /// Application object and not the activity.
        /// </summary>
        public Context ApplicationContext => this;

        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public bool RequestWindowFeature(WindowFeatures featureId)
        {
            return Features.Add(featureId);
        }

        // Inflates the app's Resources/layout/NAME.xml, NAME and view ids taken from the app's Resource class.
        public void SetContentView(int layoutResID)
        {
            var layout = XDocument.Load(Path.Combine(Device.Current.AppFolder, "Resources", "layout", ResourceName("Layout", layoutResID) + ".xml"));
            foreach (var element in layout.Root.DescendantsAndSelf())
            {
                var type = typeof(View).Assembly.GetTypes().Single(t => t.Name == element.Name.LocalName && typeof(View).IsAssignableFrom(t));
                var view = (View)Activator.CreateInstance(type, this);
                var id = (string)element.Attribute(XName.Get("id", "http://schemas.android.com/apk/res/android"));
                if (id != null)
                    view.Id = (int)ResourceClass("Id").GetField(id.Substring(id.IndexOf('/') + 1)).GetValue(null);
                Views.Add(view);
            }
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)Views.FirstOrDefault(v => v.Id == id);
        }

        public virtual void OnBackPressed()
        {
        }

        public void Finish()
        {
            // Only marks the app ended on the device; Android would also take the activity through
            // OnPause, OnStop and OnDestroy, none of which run here.
            Device.Current.Ended = true;
        }

        // Android asks the user, here the device, and hands the answers back to the activity.
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            // OnRequestPermissionsResult runs before RequestPermissions returns, unlike Android,
            // which delivers the result later, once the user has answered.
            OnRequestPermissionsResult(requestCode, permissions, permissions.Select(Device.Current.Answer).ToArray());
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        Type ResourceClass(string kind)
        {
            return GetType().Assembly.GetTypes().Single(t => t.Name == kind && t.DeclaringType?.Name == "Resource");
        }

        string ResourceName(string kind, int id)
        {
            return ResourceClass(kind).GetFields().FirstOrDefault(f => id.Equals(f.GetValue(null)))?.Name
                ?? throw new InvalidOperationException($"Resources$NotFoundException: resource ID #0x{id:x}");
        }
    }

    public class AlertDialog
    {
        public string Title, Message;
        public int Icon;
        public readonly List<(string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons = new List<(string, EventHandler<DialogClickEventArgs>)>();

        public void SetTitle(string title) => Title = title;

        public void SetIcon(int iconId) => Icon = iconId;

        public void SetMessage(string message) => Message = message;

        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => Buttons.Add((text, handler));

        public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) => Buttons.Add((text, handler));

        public void Show() => Device.Current.Dialog = this;

        public class Builder
        {
            readonly AlertDialog dialog = new AlertDialog();

            public Builder(Context context)
            {
            }

            public Builder SetTitle(string title)
            {
                dialog.SetTitle(title);
                return this;
            }

            public Builder SetMessage(string message)
            {
                dialog.SetMessage(message);
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.SetButton(text, handler);
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.SetButton2(text, handler);
                return this;
            }

            /// <summary>
            /// Gives back the one dialog this builder filled, so a second Create returns the same
            /// object, unlike Android, which builds a new dialog on each call.
            /// </summary>
            public AlertDialog Create() => dialog;
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public Permission CheckSelfPermission(string permission)
        {
            return Device.Current.Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }

    public enum ScreenOrientation
    {
        Portrait = 1
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public static class Process
    {
        public static int MyPid() => Environment.ProcessId;

        // Ends the app on the device, not the process the device runs in.
        public static void KillProcess(int pid) => Device.Current.Ended = true;
    }
}

namespace Android.Views
{
    public enum WindowFeatures
    {
        NoTitle = 1
    }

    public class View
    {
        public int Id;
        public Context Context { get; }

        public View(Context context)
        {
            Context = context;
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        // Android renumbers library resources here; the app's own ids need nothing.
        public static void UpdateIdValues()
        {
        }
    }
}

// MainActivity imports Android.Util and calls nothing in it.
namespace Android.Util
{
    public static class Log
    {
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast
    {
        readonly string text;

        Toast(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// The context and duration are dropped, unlike Android, which shows the text on screen for
        /// a short or long time; here Show only adds it to the device's toasts.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => Device.Current.Toasts.Add(text);
    }
}
