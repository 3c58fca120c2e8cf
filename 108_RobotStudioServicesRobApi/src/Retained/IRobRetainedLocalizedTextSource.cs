/*
 * Asynchronously loads a localized text for a language, given the path parts before and after it.
 */
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.Retained
{
    public interface IRobRetainedLocalizedTextSource
    {
        Task<string> Load(string prePath, string postPath, string language);
    }
}
