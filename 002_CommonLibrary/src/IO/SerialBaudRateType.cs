namespace CommonLibrary.IO
{
    /// <summary>
    /// Serial baud rate connection type
    /// </summary>
    public enum SerialBaudRateType
    {
        /// <summary>
        /// Serial baud rate 75
        /// </summary>
        _75 = 75,

        /// <summary>
        /// Serial baud rate 110
        /// </summary>
        _110 = 110,

        /// <summary>
        /// Serial baud rate 134
        /// </summary>
        _134 = 134,

        /// <summary>
        /// Serial baud rate 150
        /// </summary>
        _150 = 150,

        /// <summary>
        /// Serial baud rate 300
        /// </summary>
        _300 = 300,

        /// <summary>
        /// Serial baud rate 600
        /// </summary>
        _600 = 600,

        /// <summary>
        /// Serial baud rate 1200
        /// </summary>
        _1200 = 1200,

        /// <summary>
        /// Serial baud rate 1800
        /// </summary>
        _1800 = 1800,

        /// <summary>
        /// Serial baud rate 2400
        /// </summary>
        _2400 = 2400,

        /// <summary>
        /// Serial baud rate 4800
        /// </summary>
        _4800 = 4800,

        /// <summary>
        /// Serial baud rate 7200
        /// </summary>
        _7200 = 7200,

        /// <summary>
        /// Serial baud rate 9600
        /// </summary>
        _9600 = 9600,

        /// <summary>
        /// Serial baud rate 14400
        /// </summary>
        _14400 = 14400,

        /// <summary>
        /// Serial baud rate 19200
        /// </summary>
        _19200 = 19200,

        /// <summary>
        /// Serial baud rate 38400
        /// </summary>
        _38400 = 38400,

        /// <summary>
        /// Serial baud rate 57600
        /// </summary>
        _57600 = 57600,

        /// <summary>
        /// Serial baud rate 76800
        /// </summary>
        _76800 = 76800,

        /// <summary>
        /// Serial baud rate 115200
        /// </summary>
        _115200 = 115200,

        /// <summary>
        /// Serial baud rate 128000 - note: not a standard value, not all devices support this value
        /// </summary>
        _128000 = 128000,

        /// <summary>
        /// Serial baud rate 230400 - note: not a standard value, not all devices support this value
        /// </summary>
        _230400 = 230400
    }
}
