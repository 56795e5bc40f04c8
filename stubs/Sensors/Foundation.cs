// Stand-in for Windows.Foundation (WinRT) off Windows: the typed event handler the sensors and the device watcher raise.
namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}
