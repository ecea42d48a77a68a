// Stand-in for Mono.Android / Android Support namespaces that the code only names in a `using`:
// one type of each, so that the namespace exists.
namespace Android.Hardware { public sealed class SensorManager { } }
namespace Android.Hardware.Display { public sealed class DisplayManager { } }
namespace Android.Media { public sealed class MediaPlayer { } }
namespace Android.Database.Sqlite { public sealed class SQLiteDatabase { } }
namespace Android.Preferences { public sealed class PreferenceManager { } }
namespace Android.Webkit { public sealed class WebView { } }
namespace Android.Net.Wifi { public sealed class WifiManager { } }
namespace Android.Text.Method { public sealed class PasswordTransformationMethod { } }
namespace Android.Graphics.Drawables.Shapes { public sealed class OvalShape { } }
namespace Android.Support.V4.View { public sealed class ViewPager { } }
namespace Android.Support.V4.Widget { public sealed class DrawerLayout { } }
namespace Android.Support.Design.Widget { public sealed class Snackbar { } }
namespace Java.Interop { public sealed class JniEnvironment { } }
namespace Java.Util.Concurrent { public sealed class TimeUnit { } }
namespace Java.Security.Cert { public sealed class X509Certificate { } }
