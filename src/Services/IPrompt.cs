/*
 * Shows a titled message; the Android version's task ends when the alert closes.
 */
using System.Threading.Tasks;

namespace MusicalBells.Services
{
    public interface IPrompt
    {
        Task Alert(string title, string message);
    }
}
