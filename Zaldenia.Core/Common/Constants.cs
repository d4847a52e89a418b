/*
 * Holds app-wide constant keys and storage paths, plus dialog texts that Translate looks up on
 * every read, so they follow the current language. Debug is a static logger that adds a "[Debug]"
 * prefix to each message and passes it to a settable Output delegate. While Output is null,
 * messages are dropped. Its IDebug implementation forwards to the static methods.
 */
using System;
using System.Diagnostics;
using Zaldenia.Core.Common.Contracts;
using static Zaldenia.Core.Extensions;

namespace Zaldenia.Core.Common
{
	public static class Constants
	{
		public const string DefaultLanguageCode = "EN";

        public const string NotificationId = "ObjectId";
        public const string NotificationTitle = "ObjectTitle";
        public const string NotificationBody = "ObjectBody";
        public const string NotificationOk = "ObjectOk";

        public const string FormBuilderPropertyChangedName = "Form";
        
        public const string FileStoragePath = "Files";
        public const string TranslationsStoragePath = "Translations";

        public static string DialogCallTitle { get { return Translate("Dialog_Call_Title"); } }
        public static string DialogCallBody { get { return Translate("Dialog_Call_Body"); } }
        public static string DialogCallOk { get { return Translate("Dialog_Call_Ok"); } }
        public static string DialogCallCancel { get { return Translate("Dialog_Call_Cancel"); } }

        public static string DialogRateTitle { get { return Translate("Dialog_Rate_title"); } }
        public static string DialogRateBody { get { return Translate("Dialog_Rate_Body"); } }
        public static string DialogRateOk { get { return Translate("Dialog_Rate_Ok"); } }
        public static string DialogRateCancel { get { return Translate("Dialog_Rate_Cancel"); } }
    }

    public class Debug : IDebug
	{
		public static Action<string> Output { get; set; }
        public static void WriteLine(object value)
        {
            var output = $"[Debug] {value}";
            Output?.Invoke(output);
        }

        /// <summary>
        /// The cast to object routes the call to the object overload, so this overload does not
        /// call itself.
        /// </summary>
        public static void WriteLine(string value) => WriteLine((object)value);

        /// <summary>
        /// string.Format throws if the format refers to more arguments than are given.
        /// </summary>
        public static void WriteLine(string format, params object[] args) => WriteLine(string.Format(format, args));

        public static void WriteLine(IDebugEntity entity)
        {
            // The main line comes first. The sub-message and the stack trace follow as separate
            // indented lines, and only when they hold non-whitespace text. Each line passes
            // through the object overload and gets its own "[Debug]" prefix.
            WriteLine($"[{entity.SessionIdentifier}][{entity.TimeStamp.ToString("HH:mm:ss tt zz")}][{entity.Prefix}] -> {entity.Message}");
            if (!string.IsNullOrWhiteSpace(entity.SubMessage))
            {
                WriteLine("\t\t" + entity.SubMessage);
            }
            if (!string.IsNullOrWhiteSpace(entity.StackTrace))
            {
                WriteLine("\t\t" + entity.StackTrace);
            }
        }

        void IDebug.WriteLine(IDebugEntity entity)
		{
			WriteLine(entity);
		}

		/// <summary>
		/// Always null, because this logger keeps no log text.
		/// </summary>
		string IDebug.Log => null;
	}
}
