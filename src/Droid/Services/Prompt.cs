using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Dependency(typeof(MusicalBells.Droid.Services.Prompt))]
namespace MusicalBells.Droid.Services
{
    class Prompt : MusicalBells.Services.IPrompt
    {
        /// <summary>
        /// Shows the alert over the page on screen, with one button that closes it.
        /// </summary>
        public Task Alert(string title, string message)
        {
            return Application.Current.MainPage.DisplayAlert(title, message, "OK");
        }
    }
}
