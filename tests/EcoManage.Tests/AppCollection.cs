using Xunit;

namespace EcoManage.Tests
{
    // Tests that share the app's statics (Session, Initializer, RoomHandler, the Device, ECOMANAGE_API_URL) run one after another.
    [CollectionDefinition("App", DisableParallelization = true)]
    public class AppCollection
    {
    }
}
