// Stand-in for Unity.AppUI.Navigation: src imports the namespace (LoadingView) but calls none of its members.
namespace Unity.AppUI.Navigation
{
    public enum NavigationAnimation { None }
}
