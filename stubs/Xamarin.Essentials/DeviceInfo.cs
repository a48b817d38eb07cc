// Stand-in for Xamarin.Essentials.DeviceInfo and DevicePlatform: the device is an Android phone.
namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static DevicePlatform Platform
        {
            get
            {
                return DevicePlatform.Android;
            }
        }
    }

    public readonly struct DevicePlatform
    {
        private readonly string name;

        private DevicePlatform(string name)
        {
            this.name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public static bool operator ==(DevicePlatform left, DevicePlatform right)
        {
            return left.name == right.name;
        }

        public static bool operator !=(DevicePlatform left, DevicePlatform right)
        {
            return left.name != right.name;
        }

        public override bool Equals(object obj)
        {
            return obj is DevicePlatform other && other.name == name;
        }

        public override int GetHashCode()
        {
            return name == null ? 0 : name.GetHashCode();
        }

        public override string ToString()
        {
            return name ?? string.Empty;
        }
    }
}
