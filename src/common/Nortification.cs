/*
 * Shows a desktop toast with a fixed title line and the caller's message. It uses a builder held
 * in a static field, which each new instance replaces.
 */
using Microsoft.Toolkit.Uwp.Notifications;
using System;

namespace SolriVia.common
{
    class Nortification
    {
        private static ToastContentBuilder ToastContentBuilder;
        public Nortification()
        {
            ToastContentBuilder = new ToastContentBuilder();
        }
        public void InfoToast(string message)
        {
            // hintMaxLines: 1 limits the title to one line. The message follows as a second text
            // element.
            ToastContentBuilder.AddText("WorkLog PC Connector", hintMaxLines: 1).AddText(message).AddCustomTimeStamp(DateTime.Now).Show();
        }
    }
}
