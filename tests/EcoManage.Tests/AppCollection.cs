using Xunit;

namespace EcoManage.Tests
{
    // Tests that share the app's statics (Initializer.*, Session.*, RoomHandler statics, CrossSQL, the Device) run one after another.
    [CollectionDefinition("App", DisableParallelization = true)]
    public class AppCollection
    {
    }
}
