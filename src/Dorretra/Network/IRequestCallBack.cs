using SimpleJSON;

namespace Dorretra.Network
{
	/// <summary>Whether the request queue goes on to the next request, or holds this one to be called again.</summary>
	public enum RequestCallbackResult
	{
		Continue,
		Pending
	}

	/// <summary>Receives the answer of a request it made.</summary>
	public interface IRequestCallBack
	{
		RequestCallbackResult ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode);
	}
}
