// Stand-in for Facebook.Unity.IShareResult (Facebook SDK): the result of a feed share.
namespace Facebook.Unity
{
	public interface IShareResult : IResult
	{
	}
}
