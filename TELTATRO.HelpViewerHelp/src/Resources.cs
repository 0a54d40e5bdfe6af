/*
 * Declares a public class whose only member is a parameterless constructor.
 */
namespace TELTATRO.HelpViewerHelp {
	public class Resources
    {
       /// <summary>
       /// Instances carry no state.
       /// </summary>
       public Resources() {}
	}
}
