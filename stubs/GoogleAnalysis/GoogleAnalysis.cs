// Stand-in: the namespace GoogleAnalysis (a Google Analytics plug-in) that src imports; nothing from it is used.
namespace GoogleAnalysis
{
	public class GoogleAnalysis
	{
	}
}
