// Stand-in of the engine's store review prompt (UnityEngine.iOS): there is no store here, so it
// prints that the prompt would show.
namespace UnityEngine.iOS
{
    public static class Device
    {
        public static bool RequestStoreReview()
        {
            Debug.Log("[review] the store's review prompt would show");
            return true;
        }
    }
}
