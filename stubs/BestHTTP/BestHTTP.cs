// Stand-in for the BestHTTP library: src/ only names the namespace (PopupNPCMission's using); nothing of it is called.
namespace BestHTTP
{
    public static class HTTPManager { }
}
