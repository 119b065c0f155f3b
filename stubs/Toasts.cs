/*
 * 代替 (stand-in): Microsoft.Toolkit.Uwp.Notifications (Windows のトースト通知)。
 * Mono ではトーストを出せないので、Show はトーストのタイムスタンプと各行を標準出力に書く。
 * プロジェクトが呼ぶメンバーだけを持つ。
 */
using System;
using System.Collections.Generic;

namespace Microsoft.Toolkit.Uwp.Notifications
{
    public class ToastContentBuilder
    {
        private readonly List<string> texts = new List<string>();
        private DateTime timeStamp = DateTime.Now;

        public ToastContentBuilder AddText(string text, int? hintMaxLines = null)
        {
            texts.Add(text);
            return this;
        }

        public ToastContentBuilder AddCustomTimeStamp(DateTime dateTime)
        {
            timeStamp = dateTime;
            return this;
        }

        public void Show()
        {
            Console.WriteLine("[toast " + timeStamp.ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss") + "] " + string.Join(" / ", texts));
        }
    }
}
