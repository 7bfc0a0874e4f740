/*
 * Forwards Serilog events into the iiko Front plugin log (PluginContext.Log). Each message is
 * rendered with the optional format provider, and Serilog levels are mapped onto the host's Error,
 * Info and Warn calls.
 */
using System;
using Resto.Front.Api;
using Serilog.Core;
using Serilog.Events;

namespace Plugin.Extension.LogEventSinks
{
    public class IikoSink : ILogEventSink
    {
        private readonly IFormatProvider _formatProvider;

        public IikoSink(IFormatProvider formatProvider)
        {
            _formatProvider = formatProvider;
        }

        public void Emit(LogEvent logEvent)
        {
            string text = logEvent.RenderMessage(_formatProvider);

            // Error and Fatal both go to Error, with the exception attached when there is one.
            // Verbose, Debug and Warning all fall through to Warn.
            if (logEvent.Level >= LogEventLevel.Error && logEvent.Exception != null)
                PluginContext.Log.Error(text, logEvent.Exception);
            else if (logEvent.Level >= LogEventLevel.Error)
                PluginContext.Log.Error(text);
            else if (logEvent.Level == LogEventLevel.Information)
                PluginContext.Log.Info(text);
            else
                PluginContext.Log.Warn(text);
        }
    }
}
