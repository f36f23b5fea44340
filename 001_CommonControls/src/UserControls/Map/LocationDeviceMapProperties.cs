using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.Properties;

namespace CommonControls.UserControls.Map
{
    /// <summary>Information about a location device used to display the device 
    /// on a map or chart.</summary>
    public class LocationDeviceMapProperties
    {
        #region Constants

        private const string className = "LocationDeviceMapProperties";

        #endregion

        #region Fields

        ConnectionStateType connectionState;

        #endregion

        #region Properties

        /// <summary>Current connection state of the device.</summary>
        public ConnectionStateType ConnectionState
        {
            get
            {
                return connectionState;
            }
            // Assigning here goes through SetConnectionState, which also refreshes Image and the
            // selection sizes.
            set
            {
                if (this.connectionState != value)
                {
                    SetConnectionState(value);
                }
            }
        }

        /// <summary>Image of the device to be displayed on a map or chart.</summary>
        public Image Image
        {
            get;
            protected set;
        }

        /// <summary>Current location of the device.</summary>
        public SpatialCoordinatesDataType Location
        {
            get;
            set;
        }

        /// <summary>The image diameter.</summary>
        public int SelectionDiameter
        {
            get;
            protected set;
        }

        /// <summary>The image radius.</summary>
        public int SelectionRadius
        {
            get;
            protected set;
        }        

        /// <summary>The tooltip which should be displayed for the device.</summary>
        public string ToolTip
        {
            get;
            set;
        }

        #endregion

        #region Constructors

        /// <summary>Constructor.</summary>
        public LocationDeviceMapProperties()
        {
            const string MethodName = "::LocationDeviceMapProperties()";

            // trace
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)WellKnownTraceEvents.MethodCalled, className + MethodName);

            InitializeProperties();
        }

        /// <summary>Constructor.</summary>
        public LocationDeviceMapProperties(ILocationDevice locationDevice)
        {
            const string MethodName = "::LocationDeviceMapProperties(ILocationDevice)";

            // trace
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)WellKnownTraceEvents.MethodCalled, className + MethodName);

            InitializeProperties(locationDevice);
        }        

        #endregion

        #region Public methods

        /// <summary>Compares two <see cref="LocationDeviceMapProperties"/> instances for equality.</summary>
        /// <param name="obj"></param>
        /// <returns>true if the two are equal; false, otherwise.</returns>
        public override bool Equals(object obj)
        {
            const string methodName = "::Equals";

            // trace
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)WellKnownTraceEvents.MethodCalled, className + methodName);

            if (obj == null)
            {
                return false;
            }

            LocationDeviceMapProperties a = obj as LocationDeviceMapProperties;

            if (a == null)
            {
                return false;
            }

            // This resolves to the protected two-entry overload below, which compares state,
            // location and tooltip; Image and the selection sizes are not compared because they
            // follow from the state.
            return Equals(this, a);
        }

        /// <summary>Compares this instance with the specified object for equality.</summary>
        /// <param name="value">The value to compare with.</param>
        /// <returns>true, if the specified value matches; false, otherwise.</returns>
        public virtual bool Equals(LocationDeviceMapProperties value)
        {
            const string methodName = "::Equals";

            // trace
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)WellKnownTraceEvents.MethodCalled, className + methodName);

            if (value == null)
            {
                return false;
            }

            return Equals(this, value);
        }

        /// <summary>Compares this instance with the specified object for equality.</summary>
        /// <param name="value">The device to compare with.</param>
        /// <returns>true, if the specified device matches; false, otherwise.</returns>
        public virtual bool Equals(ILocationDevice value)
        {
            const string methodName = "::Equals";

            // trace
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)WellKnownTraceEvents.MethodCalled, className + methodName);

            if (value == null)
            {
                return false;
            }

            // This resolves to the overload that compares against a live device's current values.
            return Equals(this, value);
        }

        /// <summary>Gets the hash code for the instance.</summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            const string methodName = "::GetHashCode";

            // trace
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)WellKnownTraceEvents.MethodCalled, className + methodName);

            unchecked
            {
                int hash = (int)this.ConnectionState;
                hash = hash * 31 + (this.ToolTip == null ? 0 : this.ToolTip.GetHashCode());
                return hash;
            }
        }

        /// <summary>Initializes the properties.</summary>
        public virtual void InitializeProperties(ILocationDevice locationDevice)
        {
            const string methodName = "::InitializeProperties(ILocationDevice)";

            // trace
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)WellKnownTraceEvents.MethodCalled, className + methodName);

            // With no device, the instance falls back to the same defaults as the parameterless
            // constructor.
            if (locationDevice == null)
            {
                InitializeProperties();
                return;
            }

            // Going through SetConnectionState rather than the property also refreshes the image
            // and selection sizes for the device's state.
            SetConnectionState(locationDevice.ConnectionState);
            this.Location = new SpatialCoordinatesDataType(locationDevice.Latitude, locationDevice.Longitude, locationDevice.Heading);
            // Equals against a device compares ToolTip with the device's ToString, so the tooltip
            // must keep being taken from ToString for a freshly initialized entry to match its
            // device.
            this.ToolTip = locationDevice.ToString();
        }
        #endregion

        #region Protected
        /// <summary>Sets the connection state.</summary>
        /// <param name="value">The value to set.</param>
        protected void SetConnectionState(ConnectionStateType value)
        {
            const string MethodName = "::SetConnectionState";

            // trace
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)WellKnownTraceEvents.MethodCalled, className + MethodName);

            // update the values
            this.connectionState = value;
            // Image and the selection sizes are derived from the state, so they must be refreshed
            // after the field is set.
            UpdateDeviceImage();
        }

        /// <summary>Updates the device image.</summary>
        protected virtual void UpdateDeviceImage()
        {
            const string MethodName = "::UpdateDeviceImage";

            // trace
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)WellKnownTraceEvents.MethodCalled, className + MethodName);

            // create image to display for device...
            Image imageType = CommonControls.Properties.Resources.bluecircle40x40x32;
            // Any state other than Unavailable or Online, including Undefined after default
            // initialization, keeps the blue image.
            if (this.ConnectionState == ConnectionStateType.Unavailable)
            {
                imageType = CommonControls.Properties.Resources.redcircle40x40x32;
            }
            else if (this.ConnectionState == ConnectionStateType.Online)
            {
                imageType = CommonControls.Properties.Resources.greencircle40x40x32;
            }

            // the image for the device...
            this.Image = imageType;

            // update the selection...
            UpdateSelectionProperties();
        }

        /// <summary>Updates the selection properties.</summary>
        protected virtual void UpdateSelectionProperties()
        {
            const string methodName = "::UpdateSelectionProperties";

            // trace
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)WellKnownTraceEvents.MethodCalled, className + methodName);

            // set the selection region to be about the image diagonal...
            double a = this.Image.Width / 2;
            double b = this.Image.Height / 2;
            double halfDiagonal = Math.Sqrt((a * a) + (b * b));
            // The radius is half the image diagonal, so a click anywhere over the image, corners
            // included, falls inside the selection circle. Width and Height are ints, so each is
            // halved with integer division before it becomes a double; an odd size such as 41
            // gives 20. For a 40 by 40 image, a and b are 20, the diagonal half is the square root
            // of 800, about 28.28, and the radius is 28.
            this.SelectionRadius = (int)Math.Round(halfDiagonal);
            // The diameter is rounded from the unrounded value rather than doubled from the
            // radius, so it can be one more than twice the radius: 56.57 gives 57, not 56.
            this.SelectionDiameter = (int)Math.Round(2 * halfDiagonal);
        }

        /// <summary>Initializes the fields of the instance.</summary>
        protected virtual void InitializeProperties()
        {
            const string methodName = "::InitializeProperties";

            // trace
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)WellKnownTraceEvents.MethodCalled, className + methodName);

            // This runs first so that Image and the selection sizes are set before the instance is
            // used, even with no device.
            SetConnectionState(ConnectionStateType.Undefined);
            this.Location = new SpatialCoordinatesDataType();
            this.ToolTip = string.Empty;
        }

        /// <summary>Compares two <see cref="LocationDeviceMapProperties"/> instances for equality.</summary>
        /// <param name="a">The first value.</param>
        /// <param name="b">The second value.</param>
        /// <returns>true if the two are equal; false, otherwise.</returns>
        protected virtual bool Equals(LocationDeviceMapProperties a, LocationDeviceMapProperties b)
        {
            const string MethodName = "::Equals";

            // trace
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)WellKnownTraceEvents.MethodCalled, className + MethodName);

            // Two nulls count as equal here, although the public overloads return false on a null
            // argument before reaching this point.
            if (a == null && b == null)
            {
                return true;
            }
            else if (a == null || b == null)
            {
                return false;
            }

            // Only state, location and tooltip decide equality; Image and the selection sizes are
            // left out.
            if (a.ConnectionState != b.ConnectionState)
            {
                return false;
            }

            if (a.Location != b.Location)
            {
                return false;
            }

            if (a.ToolTip != b.ToolTip)
            {
                return false;
            }

            return true;
        }

        /// <summary>Compares a <see cref="LocationDeviceMapProperties"/> instance with a location device for equality.</summary>
        /// <param name="a">The first value.</param>
        /// <param name="b">The second value.</param>
        /// <returns>true if the two are equal; false, otherwise.</returns>
        protected virtual bool Equals(LocationDeviceMapProperties a, ILocationDevice b)
        {
            const string MethodName = "::Equals";

            // trace
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)WellKnownTraceEvents.MethodCalled, className + MethodName);

            // As above, the public overload has already rejected a null device.
            if (a == null && b == null)
            {
                return true;
            }
            else if (a == null || b == null)
            {
                return false;
            }

            if (a.ConnectionState != b.ConnectionState)
            {
                return false;
            }

            // The stored location is compared field by field with the device's latitude, longitude
            // and heading, matching how InitializeProperties built it.
            if (a.Location.Latitude != b.Latitude)
            {
                return false;
            }

            if (a.Location.Longitude != b.Longitude)
            {
                return false;
            }

            // Course on the stored location holds the device's Heading, since that is the value
            // passed in its third position at construction.
            if (a.Location.Course != b.Heading)
            {
                return false;
            }

            // The device's ToString is called again on every comparison, so a device whose text
            // has changed since initialization no longer matches.
            if (a.ToolTip != b.ToString())
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
