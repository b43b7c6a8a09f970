// Stand-in for the DoozyUI library: src/ only names the namespace (LandingScene's using); nothing of it is called.
namespace DoozyUI
{
    public static class UIManager { }
}
