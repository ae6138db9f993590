// Stand-in for Facebook.Unity.IAppInviteResult (Facebook SDK): the result of an app invite.
namespace Facebook.Unity
{
	public interface IAppInviteResult : IResult
	{
	}
}
