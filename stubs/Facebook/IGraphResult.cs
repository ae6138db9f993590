// Stand-in for Facebook.Unity.IGraphResult (Facebook SDK): the result of a Graph API call.
namespace Facebook.Unity
{
	public interface IGraphResult : IResult
	{
	}
}
