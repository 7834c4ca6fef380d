/*
 * Shows, from a console entry point, a view model whose interval updates are tied to being
 * attached, and how a wrapped exception becomes the entries a user would see. Main plays the view
 * itself by calling OnAttaching and OnDetaching. It then prints the ticks counted before detaching
 * and any counted after.
 */
using System;
using System.Threading;
using GeneratedCommon.Api;
using GeneratedCommon.Data;
using WelneLio.Common;
using WelneLio.ComponentModel;
using ApplicationException = GeneratedCommon.Api.ApplicationException;

namespace Example
{
    /// <summary>
    /// A view model that counts its interval updates while a view shows it.
    /// </summary>
    public class ClockViewModel : DisposeOnDetachingBindableBase
    {
        private int _ticks;
        public int Ticks { get => _ticks; private set => SetProperty(ref _ticks, value); }

        protected override void OnFirstAttaching()
        {
            base.OnFirstAttaching();
            // Runs every 50 ms, and Ticks++ goes through SetProperty, so each tick raises
            // PropertyChanged.
            AddIntervalUpdate(() => Ticks++, TimeSpan.FromMilliseconds(50));
        }
    }

    public static class Program
    {
        public static void Main()
        {
            var model = new ClockViewModel();
            using var fiveTicks = new ManualResetEventSlim();
            using (model.PropertyChangedAsObservable().Subscribe(_ => { if (model.Ticks == 5) fiveTicks.Set(); }))
            {
                // The view that shows the model makes these calls.
                IAttachable view = model;
                view.OnAttaching();
                // Waits for the fifth tick for at most ten seconds, then goes on either way,
                // because the result is ignored.
                fiveTicks.Wait(TimeSpan.FromSeconds(10));
                view.OnDetaching();
            }
            var detachedAt = model.Ticks;
            Console.WriteLine($"updates while attached: {detachedAt}");
            // Half a second, about ten intervals, so any update that still runs after detaching
            // shows up in the difference.
            Thread.Sleep(500);
            Console.WriteLine($"updates after detaching: {model.Ticks - detachedAt}");

            try
            {
                try
                {
                    int.Parse("not a number");
                }
                catch (FormatException cause)
                {
                    // The alias at the top makes this GeneratedCommon.Api.ApplicationException,
                    // not System.ApplicationException.
                    throw new ApplicationException(ApplicationErrorType.Error, "The amount could not be read.", cause);
                }
            }
            catch (Exception ex)
            {
                foreach (var info in ApplicationExceptionInfo.Create(ex, _ => null))
                {
                    Console.WriteLine($"{info.Type}: {info.Message}");
                    Console.WriteLine(info.OriginalMessage);
                    Console.WriteLine(info.StackTrace);
                }
            }
        }
    }
}
