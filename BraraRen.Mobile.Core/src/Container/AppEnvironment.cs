/*
 * Implements IEnvironment by storing the runtime platform name in a settable property.
 */
namespace BraraRen.Mobile.Core.Container
{
    public class AppEnvironment : IEnvironment
    {
        public string RuntimePlatform { get; set; }
    }
}
