/*
 * Turns an exception tree into a sequence of error records for display. Decompose walks the tree
 * depth first and produces one entry for each inner exception of an AggregateException and one for
 * each InnerException chain, collecting messages and formatted stack traces from the deepest
 * exception up to the root. Create then builds each record in one of two ways. An
 * ApplicationException supplies its own Type and Message; any other exception goes through the
 * caller's getCustomMessage callback, and entries the callback can't classify are dropped.
 */
using System;
using System.Collections.Generic;
using GeneratedCommon.Api;
using ApplicationException = GeneratedCommon.Api.ApplicationException;

namespace WelneLio.Common
{
    public class ApplicationExceptionInfo
    {
        public ApplicationErrorType Type { get; }
        public string Message { get; }
        public string OriginalMessage { get; }
        public string StackTrace { get; }

        private ApplicationExceptionInfo(ApplicationErrorType type, string message, string originalMessage, string stacktrace)
        {
            Type = type;
            Message = message;
            OriginalMessage = originalMessage;
            StackTrace = stacktrace;
        }


        /// <summary>
        /// The result is lazy, so the tree is walked and getCustomMessage is called only while it
        /// is enumerated, and again on every enumeration. An entry is skipped when the callback
        /// returns null or an error whose Type is the enum's default value.
        /// </summary>
        public static IEnumerable<ApplicationExceptionInfo> Create(Exception ex, Func<Exception, ApplicationError> getCustomMessage)
        {
            foreach (var (principal, message, stacktrace) in Decompose(ex))
            {
                // app exception -> as is

                if (principal is ApplicationException appEx)
                {
                    yield return new ApplicationExceptionInfo(appEx.Type, appEx.Message, message, stacktrace);
                    continue;
                }

                // other handling
                var error = getCustomMessage(principal);

                if (error == null)
                {
                    continue;
                }

                if (error.Type == default(ApplicationErrorType))
                {
                    continue;
                }

                yield return new ApplicationExceptionInfo(error.Type, error.Message, message, stacktrace);
            }
        }


        /// <summary>
        /// Each level puts its own message and stack section in front of the text its parent passed
        /// down. Example: an AggregateException holding A, where A's inner exception is B, yields
        /// one tuple whose message is "B\r\nA\r\nAgg\r\n".
        /// </summary>
        private static IEnumerable<(Exception, string, string)> Decompose(Exception ex, string parentMessage = null, string parentStackTrace = null)
        {
            var ms = ex.Message + "\r\n" + parentMessage;
            var st = "* " + ex.GetType().Name + "\r\n" + ex.StackTrace.Demystify() + "\r\n" + parentStackTrace;
            if (ex is AggregateException ae)
            {
                foreach (var inner in ae.InnerExceptions)
                {
                    foreach (var e in Decompose(inner, ms, st))
                    {
                        yield return e;
                    }
                }
            }
            else if (ex.InnerException is { } child)
            {
                foreach (var e in Decompose(child, ms, st))
                {
                    // The outermost non-aggregate exception of the chain stays the principal,
                    // while the message and stack text come from the deepest one, which already
                    // include every level above it.
                    yield return (ex, e.Item2, e.Item3);
                }
            }
            else
            {
                yield return (ex, ms, st);
            }
        }
    }
}
