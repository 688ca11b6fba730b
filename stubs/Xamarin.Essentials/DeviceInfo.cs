// Stand-in for the phone's Xamarin.Essentials DeviceInfo: describes the phone stand-in.
namespace Xamarin.Essentials
{
    /// <summary>
    /// Every value here is fixed, whatever machine runs it; the real class reads them from the
    /// device.
    /// </summary>
    public static class DeviceInfo
    {
        public static string Model => "Phone stand-in";
        public static string Name => "Phone stand-in";
        public static string Manufacturer => "Stand-in";
        public static string VersionString => "11";
        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
        public static DeviceType DeviceType => DeviceType.Virtual;
        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public enum DeviceType
    {
        Physical,
        Virtual
    }

    public readonly struct DeviceIdiom
    {
        readonly string name;

        DeviceIdiom(string name)
        {
            this.name = name;
        }

        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");

        public override string ToString() => name;
    }

    public readonly struct DevicePlatform
    {
        readonly string name;

        DevicePlatform(string name)
        {
            this.name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public override string ToString() => name;
    }
}
