/*
 * Defines one disposable source for key events, for network interface and address list changes,
 * for network interface property changes and for device change notifications.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace CommonLibrary.Utilities
{
    public interface IInputEventManager : IDisposable
    {
        event KeyEventHandler KeyDown;

        event KeyEventHandler KeyUp;

        event EventHandler NetworkInterfaceListChanged;

        event EventHandler NetworkAddressListChanged;

        event PropertyChangedEventHandler NetworkInterfacePropertyChanged;

        event EventHandler DeviceChange;

        /// <summary>
        /// The handle can be set directly or through UpdateModuleHandle, which takes it from an
        /// assembly.
        /// </summary>
        IntPtr ModuleHandle { get; set; }

        /// <summary>
        ///    Updates the module handle, used in window handle
        ///    initialization.
        /// </summary>
        void UpdateModuleHandle(Assembly assembly);
    }
}
