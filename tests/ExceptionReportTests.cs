/*
 * Checks ApplicationExceptionInfo.Create and the Demystify and ToStringRecursive string helpers.
 * Create takes a mapping for ordinary exceptions. An ApplicationException reports its own Type and
 * Message, other exceptions keep only mappings whose type is not None, and an AggregateException
 * gives one entry per inner exception. Demystify rewrites stack trace text into a shorter form.
 */
using System;
using System.Linq;
using System.Text;
using GeneratedCommon.Api;
using WelneLio.Common;
using Xunit;
using ApplicationException = GeneratedCommon.Api.ApplicationException;

namespace WelneLio.Tests
{
    public class ExceptionReportTests
    {
        /// <summary>
        /// Throwing and catching gives the exception a real stack trace; an exception that is only
        /// constructed has none, so the StackTrace checks need this.
        /// </summary>
        private static T Thrown<T>(Func<T> make) where T : Exception
        {
            try { throw make(); }
            catch (T e) { return e; }
        }

        [Fact]
        public void ApplicationExceptionReportsItsOwnTypeAndMessageWithTheWholeChain()
        {
            var ex = Thrown(() => new ApplicationException(ApplicationErrorType.Error, "shown", Thrown(() => new InvalidOperationException("cause"))));

            // The mapping throws if it is called, so this shows it is not consulted for an
            // ApplicationException principal.
            var info = Assert.Single(ApplicationExceptionInfo.Create(ex, _ => throw new Exception("not asked")));

            Assert.Equal(ApplicationErrorType.Error, info.Type);
            Assert.Equal("shown", info.Message);
            // OriginalMessage lists the messages innermost first, each one ending in CRLF.
            Assert.Equal("cause\r\nshown\r\n", info.OriginalMessage);
            // The stack trace sections also run innermost first, each headed by an asterisk and
            // the type name.
            Assert.StartsWith("* InvalidOperationException\r\n  at ", info.StackTrace);
            Assert.Contains("* ApplicationException\r\n  at ", info.StackTrace);
            Assert.Contains(nameof(Thrown), info.StackTrace);
        }

        [Fact]
        public void OtherPrincipalsGoThroughTheMapping()
        {
            ApplicationError Map(Exception e) => e switch
            {
                TimeoutException => new ApplicationError { Type = ApplicationErrorType.Error, Message = "timeout" },
                FormatException => new ApplicationError { Type = ApplicationErrorType.None, Message = "hidden" },
                _ => null,
            };

            // The outer exception of a chain is the principal, so the inner timeout is not mapped.
            var chain = new InvalidOperationException("outer", new TimeoutException("inner"));
            Assert.Empty(ApplicationExceptionInfo.Create(chain, Map));
            // The outer TimeoutException is mapped, so its whole chain is reported, with the inner
            // message first.
            var wrapped = Assert.Single(ApplicationExceptionInfo.Create(new TimeoutException("outer", new Exception("inner")), Map));
            Assert.Equal("inner\r\nouter\r\n", wrapped.OriginalMessage);

            // Each inner of an aggregate is its own leaf; unmapped and default-type errors are dropped.
            var aggregate = new AggregateException("all", new TimeoutException("a"), new FormatException("b"), new Exception("c"), new TimeoutException("d"));
            var infos = ApplicationExceptionInfo.Create(aggregate, Map).ToArray();
            // b maps to type None and c maps to null, so only the two timeouts remain, in their
            // original order.
            Assert.Equal(new[] { "a", "d" }, infos.Select(x => x.OriginalMessage.Split("\r\n")[0]));
            Assert.All(infos, x => Assert.Equal("timeout", x.Message));
        }

        [Fact]
        public void DemystifyShortensAThrownException()
        {
            var ex = Thrown(() => new InvalidOperationException());
            var frame = ex.Demystify().Split(Environment.NewLine)[0];
            Assert.StartsWith("  at WelneLio.Tests.ExceptionReportTests.Thrown[T](Func`1 make) in ", frame);
            // The line number stays at the end as a space, a colon and digits; a frame only has
            // one when debug symbols are present.
            Assert.Matches(" :[0-9]+$", frame);
        }

        [Fact]
        public void DemystifyRules()
        {
            var trace = string.Join("\r\n",
                "   at App.Models.Loader.<Run>d__5.MoveNext() in C:\\src\\Models\\Loader.cs:line 12",
                "--- End of stack trace from previous location ---",
                "   at System.Runtime.CompilerServices.TaskAwaiter.ThrowForNonSuccess(Task task)",
                "   at System.Runtime.CompilerServices.TaskAwaiter.HandleNonSuccessAndDebuggerNotification(Task task)",
                "   at System.Linq.Enumerable.ToList[TSource](IEnumerable`1 source)",
                "   at System.Runtime.CompilerServices.TaskAwaiter.GetResult()",
                "   at App.Models.Loader.<>c__DisplayClass2_0.<Load>b__0() in C:\\src\\Models\\Other.cs:line 30",
                "   at Lib.Start()");
            var expected = string.Join(Environment.NewLine,
                "  at App.Models.Loader.Run.MoveNext() in C:\\src\\Models\\Loader.cs :12",
                "--- System.Runtime ---",
                "--- System.Linq ---",
                "--- System.Runtime ---",
                "  at -18-Load() in -14-Other.cs :30",
                "  at Lib.Start()",
                "");
            Assert.Equal(expected, trace.Demystify());

            var sb = new StringBuilder("head");
            // This overload appends the same text after the builder's existing content.
            trace.Demystify(sb);
            Assert.Equal("head" + expected, sb.ToString());
        }

        [Fact]
        public void DemystifyReadsTheJapaneseLocalizedForm()
        {
            // The localized markers are read like the English ones and written back in English.
            // -8- is the length of App.Foo., not of the longer shared App.Foo.Ba.
            var trace = "   場所 App.Foo.Bar() 場所 C:\\src\\Foo.cs:行 7\r\n   場所 App.Foo.Baz()";
            Assert.Equal(
                "  at App.Foo.Bar() in C:\\src\\Foo.cs :7" + Environment.NewLine + "  at -8-Baz()" + Environment.NewLine,
                trace.Demystify());
        }

        [Fact]
        public void ToStringRecursiveDumpsEachLevel()
        {
            var inner = new TimeoutException("inner");
            var outer = new InvalidOperationException("outer", inner);
            // Each level's ToString appears, outermost first, each followed by a newline.
            Assert.Equal(outer + Environment.NewLine + inner + Environment.NewLine, outer.ToStringRecursive());
        }
    }
}
