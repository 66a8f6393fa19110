using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Gms.Common;
using StandIn;
using Xamarin.InAppBilling;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MusicalBells.Tests
{
    // The app started on the phone stand-in, as the start command starts it, in a fresh data folder.
    sealed class Session : IDisposable
    {
        public readonly Phone Phone;
        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "bells-" + Guid.NewGuid());
        int next;

        public Session(string settings = null)
        {
            Directory.CreateDirectory(DataDir);
            if (settings != null)
                File.WriteAllText(Path.Combine(DataDir, "settings.json"), settings);
            Phone.DataDir = DataDir;
            Phone = new Phone(typeof(App).Assembly, TextWriter.Null);
            WaitFor("screen: FreeLaunchPage");
            Assert.True(SpinWait.SpinUntil(() => App.InAppBilling.ProductListLoaded, 5000));
        }

        // The next printed line, after the last one waited for, that starts with text.
        public string WaitFor(string text, int timeoutMs = 10000)
        {
            var end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (DateTime.Now < end)
            {
                var lines = Phone.Lines;
                for (int i = next; i < lines.Length; i++)
                {
                    if (lines[i].StartsWith(text))
                    {
                        next = i + 1;
                        return lines[i];
                    }
                }
                Assert.False(Phone.Crashed, string.Join("\n", lines));
                Thread.Sleep(20);
            }
            throw new Xunit.Sdk.XunitException($"no '{text}' in:\n" + string.Join("\n", Phone.Lines.Skip(next)));
        }

        // Skips every line printed so far and gives their count, for Since.
        public int Mark() => next = Phone.Lines.Length;
        public string[] Since(int mark) => Phone.Lines.Skip(mark).ToArray();

        public void Tap(string name) => Phone.Enter("tap " + name);

        public string Look()
        {
            Phone.Enter("look");
            return WaitFor("look:");
        }

        // Looks until the shown page has what is asked: the music page raises its bells after a second.
        public string LookUntil(string text)
        {
            for (int i = 0; i < 100; i++)
            {
                var look = Look();
                if (look.Contains(text))
                    return look;
                Thread.Sleep(50);
            }
            throw new Xunit.Sdk.XunitException($"no '{text}' in: {Look()}");
        }

        public void Open(string button, string songId)
        {
            Tap(button);
            WaitFor("screen: MusicPage");
            WaitFor("analytics: AppearingMusicPage SongId=" + songId);
        }

        public void Dispose()
        {
            Phone.End();
            Assert.True(Phone.WaitForExit(5000));
            Assert.False(Phone.Crashed, string.Join("\n", Phone.Lines));
            InAppBillingHandler.StoreAnswer = StoreAnswer.UserCanceled;
            GoogleApiAvailability.Instance.Status = ConnectionResult.Success;
            Directory.Delete(DataDir, true);
        }
    }
}
