// Stand-in for the outside LoadingStatus library: one row of the loading-status panel.
namespace LoadingStatus.UI.DataTypes
{
    public interface ILoadingComponent
    {
        string Title { get; set; }

        string Status { get; set; }

        string Color { get; set; }

        string[] Messages { get; set; }
    }

    public class LoadingComponent : ILoadingComponent
    {
        public string Title { get; set; }

        public string Status { get; set; }

        public string Color { get; set; }

        public string[] Messages { get; set; }
    }
}
