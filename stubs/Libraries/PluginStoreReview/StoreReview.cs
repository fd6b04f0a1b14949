// Stand-in for Plugin.StoreReview: CrossStoreReview.Current.RequestReview hands the in-app review
// request to the device (DeviceHost.Request), which prints it.
using System.Threading.Tasks;
using Plugin.StoreReview.Abstractions;
using Xamarin.Essentials.Implementation;

namespace Plugin.StoreReview.Abstractions
{
    public interface IStoreReview
    {
        Task RequestReview(bool testMode);
    }
}

namespace Plugin.StoreReview
{
    public static class CrossStoreReview
    {
        public static IStoreReview Current { get; } = new StoreReviewImplementation();
    }

    internal sealed class StoreReviewImplementation : IStoreReview
    {
        public Task RequestReview(bool testMode)
        {
            DeviceHost.Request("store-review", DeviceHost.PackageName, testMode ? "test mode" : null);
            return Task.CompletedTask;
        }
    }
}
