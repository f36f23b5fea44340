/*
 * Holds the settings for FTP uploads (credentials, transfer flags, SSL, proxy, timeouts, cache
 * policy and client certificates) and moves them to and from XML and a Hashtable through the
 * JsonSerializableBase overrides. The constructor fills every property from the DEFAULT_
 * constants. ParseXml and FromHashtable then overwrite only the properties whose element or key is
 * present. WriteXml and ToHashtable emit the same names the readers accept, except
 * ClientCertificates, which the readers take as a certificate file name and the writers do not
 * emit. Proxy is emitted only when set. Clone copies each property into a new instance of the
 * runtime type.
 */
#pragma warning disable 1591
#pragma warning disable 0465
namespace CommonLibrary
{
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.Net;
    using System.Net.Cache;
    using System.Security.Cryptography.X509Certificates;
    using System.Xml;
    using System.Xml.Serialization;

    using CommonLibrary.Protocol.JSON;

    public class FtpUpLoaderConfiguration : JsonSerializableBase, IFtpUpLoaderConfiguration
    {
        /// <summary>
        /// Prefixes every trace message, and the constructor also stores it as
        /// ReadXmlEndElementName, so renaming it changes both.
        /// </summary>
        public const string className = "FtpUpLoaderConfiguration";

        public const string DEFAULT_USERNAME = "";
        public const string DEFAULT_PASSWORD = "";
        /// <summary>
        /// Also the fallback level that ParseXml and FromHashtable use when a stored cache level
        /// cannot be read.
        /// </summary>
        public const RequestCacheLevel DEFAULT_CACHE_POLICY = RequestCacheLevel.BypassCache;
        /// <summary>
        /// One shared static collection: every new instance starts with this same object, so
        /// adding certificates to an instance's collection also adds them to the default and to
        /// every instance still holding it.
        /// </summary>
        public static X509CertificateCollection DEFAULT_CLIENT_CERTIFICATES = new X509CertificateCollection();
        public const bool DEFAULT_ENABLE_SSL = false;
        public const bool DEFAULT_KEEP_ALIVE = true;
        /// <summary>
        /// A const of interface type can only be null, so a fresh instance has no proxy and
        /// WriteXml and ToHashtable omit the Proxy entry.
        /// </summary>
        public const IWebProxy DEFAULT_PROXY = null;
        public const int DEFAULT_READ_WRITE_TIMEOUT = 300000;
        public const int DEFAULT_TIMEOUT = 100000;
        public const bool DEFAULT_USE_BINARY = true;
        public const bool DEFAULT_USE_PASSIVE = true;

        /// <summary>
        /// These names serve as the XmlElement names, the element names WriteXml writes and
        /// ParseXml switches on, and the Hashtable keys. Several differ from their property names,
        /// such as EnableSsl stored as SslOn and ReadWriteTimeout as RwTimeout, so renaming a
        /// constant changes the stored format, and older files stop matching.
        /// </summary>
        public const string XML_UserName = "UserName";
        public const string XML_Password = "Password";
        public const string XML_DefaultCachePolicy = "CachePolicy";
        public const string XML_ClientCertificates = "ClientCertificates";
        public const string XML_EnableSsl = "SslOn";
        public const string XML_KeepAlive = "KeepAliveOn";
        public const string XML_Proxy = "Proxy";
        public const string XML_ReadWriteTimeout = "RwTimeout";
        public const string XML_Timeout = "Timeout";
        public const string XML_UseBinary = "BinaryOn";
        public const string XML_UsePassive = "PassiveOn";

        [XmlElement(XML_UserName, IsNullable = false)]
        public string UserName
        { get; set; }

        [XmlElement(XML_Password, IsNullable = false)]
        public string Password
        { get; set; }

        /// <summary>
        /// Only the Level of this policy is persisted, as its integer value, so a policy is rebuilt
        /// from that level alone on reading.
        /// </summary>
        [XmlElement(XML_DefaultCachePolicy, IsNullable = false)]
        public RequestCachePolicy DefaultCachePolicy
        { get; set; }

        [XmlElement(XML_ClientCertificates, IsNullable = false)]
        public X509CertificateCollection ClientCertificates
        { get; set; }

        [XmlElement(XML_EnableSsl, IsNullable = false)]
        public bool EnableSsl
        { get; set; }

        [XmlElement(XML_KeepAlive, IsNullable = false)]
        public bool KeepAlive
        { get; set; }

        [XmlElement(XML_Proxy, IsNullable = false)]
        public IWebProxy Proxy
        { get; set; }

        [XmlElement(XML_ReadWriteTimeout, IsNullable = false)]
        public int ReadWriteTimeout
        { get; set; }

        [XmlElement(XML_Timeout, IsNullable = false)]
        public int Timeout
        { get; set; }

        [XmlElement(XML_UseBinary, IsNullable = false)]
        public bool UseBinary
        { get; set; }

        [XmlElement(XML_UsePassive, IsNullable = false)]
        public bool UsePassive
        { get; set; }

        /// <summary>
        /// Every property gets a value here, so a reader that finds no element or key for a
        /// property leaves this default in place.
        /// </summary>
        public FtpUpLoaderConfiguration()
        {
            const string methodName = "::FtpUpLoaderConfiguration";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, new StackTrace(new StackFrame(true)), className + methodName);
            this.ReadXmlEndElementName = className;

            this.UserName = DEFAULT_USERNAME;
            this.Password = DEFAULT_PASSWORD;
            this.DefaultCachePolicy = new RequestCachePolicy(DEFAULT_CACHE_POLICY);
            this.ClientCertificates = DEFAULT_CLIENT_CERTIFICATES;
            this.EnableSsl = DEFAULT_ENABLE_SSL;
            this.KeepAlive = DEFAULT_KEEP_ALIVE;
            this.Proxy = DEFAULT_PROXY;
            this.ReadWriteTimeout = DEFAULT_READ_WRITE_TIMEOUT;
            this.Timeout = DEFAULT_TIMEOUT;
            this.UseBinary = DEFAULT_USE_BINARY;
            this.UsePassive = DEFAULT_USE_PASSIVE;
        }

        /// <summary>
        /// Activator.CreateInstance(GetType()) builds the caller's runtime type through its
        /// parameterless constructor. A subclass therefore gets a copy of its own type, but only
        /// the properties below are copied; anything else keeps its constructor value.
        /// </summary>
        public FtpUpLoaderConfiguration Clone()
        {
            const string methodName = "::Clone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, new StackTrace(new StackFrame(true)), className + methodName);
            FtpUpLoaderConfiguration ftpUpLoaderConfiguration = (FtpUpLoaderConfiguration)Activator.CreateInstance(GetType());
            ftpUpLoaderConfiguration.UserName = this.UserName;
            ftpUpLoaderConfiguration.Password = this.Password;
            // The policy and the proxy assigned further down are shared by reference with the
            // source, not rebuilt.
            ftpUpLoaderConfiguration.DefaultCachePolicy = this.DefaultCachePolicy;

            // Certificates are added to a new collection owned by the copy.
            if (this.ClientCertificates != null && this.ClientCertificates.Count > 0)
            {
                // When the source holds no certificates, this block is skipped and the copy keeps
                // the shared default collection its constructor assigned. The certificate objects
                // themselves are the same references in both collections.
                ftpUpLoaderConfiguration.ClientCertificates = new X509CertificateCollection();
                foreach (var cert in this.ClientCertificates)
                {
                    ftpUpLoaderConfiguration.ClientCertificates.Add(cert);
                }
            }

            ftpUpLoaderConfiguration.EnableSsl = this.EnableSsl;
            ftpUpLoaderConfiguration.KeepAlive = this.KeepAlive;
            ftpUpLoaderConfiguration.Proxy = this.Proxy;
            ftpUpLoaderConfiguration.ReadWriteTimeout = this.ReadWriteTimeout;
            ftpUpLoaderConfiguration.Timeout = this.Timeout;
            ftpUpLoaderConfiguration.UseBinary = this.UseBinary;
            ftpUpLoaderConfiguration.UsePassive = this.UsePassive;

            return ftpUpLoaderConfiguration;
        }

        public override string ToString()
        {
            const string methodName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, new StackTrace(new StackFrame(true)), className + methodName);
            string ans = string.Empty;
            if (this.ClientCertificates != null && this.ClientCertificates.Count > 0)
            {
                foreach (var cert in this.ClientCertificates)
                {
                    ans += cert.Subject.ToString() + ",";
                }
                // Drops the trailing separator, e.g. subjects CN=A and CN=B build "CN=A,CN=B," and
                // end as "CN=A,CN=B".
                ans = ans.Substring(0, ans.Length - 1);
            }
            else
            {
                ans = "none";
            }

            string sProxy = string.Empty;
            if (this.Proxy != null)
            {
                sProxy = this.Proxy.ToString();
            }
            else
            {
                sProxy = "none";
            }

            // The password is masked in this string.
            return "UserName: " + this.UserName
                + ", Password: ****"
                + ", Passive: " + this.UsePassive.ToString()
                + ", Binary: " + this.UseBinary.ToString()
                + ", KeepAlive: " + this.KeepAlive.ToString()
                + ", Ssl: " + this.EnableSsl.ToString()
                + ", RwTimeout: " + this.ReadWriteTimeout.ToString()
                + ", RespTimeout: " + this.Timeout.ToString()
                + ", DefaultCachePolicy: " + this.DefaultCachePolicy.ToString()
                + ", ClientCertificates: " + ans
                + ", Proxy: " + sProxy;
        }

        /// <summary>
        /// Bools are written through bool.ToString as True or False, which bool.Parse in ParseXml
        /// reads back. The cache policy is written as the integer of its Level.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            const string methodName = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, new StackTrace(new StackFrame(true)), className + methodName);
            WriteString(writer, XML_UserName, this.UserName);
            WriteString(writer, XML_Password, this.Password);
            WriteString(writer, XML_DefaultCachePolicy, ((int)this.DefaultCachePolicy.Level).ToString());

            WriteString(writer, XML_EnableSsl, this.EnableSsl.ToString());
            WriteString(writer, XML_KeepAlive, this.KeepAlive.ToString());

            if (this.Proxy != null)
            {
                // The cast requires the proxy to be a WebProxy, and only its Address is kept,
                // which is all ParseXml needs to rebuild it through new WebProxy(value).
                var proxy = (WebProxy)this.Proxy;
                WriteString(writer, XML_Proxy, proxy.Address.ToString());
            }

            WriteString(writer, XML_ReadWriteTimeout, this.ReadWriteTimeout.ToString());
            WriteString(writer, XML_Timeout, this.Timeout.ToString());
            WriteString(writer, XML_UseBinary, this.UseBinary.ToString());
            WriteString(writer, XML_UsePassive, this.UsePassive.ToString());
        }

        /// <summary>
        /// Handles one element per call, dispatching on reader.Name. Each known case reads the
        /// element's text with GetXmlText and converts it to the property's type.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            const string methodName = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, new StackTrace(new StackFrame(true)), className + methodName);
            string value = string.Empty;

            switch (reader.Name)
            {
                case XML_UserName:
                    value = GetXmlText(reader);
                    this.UserName = value;
                    Debugging.TRACE_EVENT(TraceEventType.Information, new StackTrace(new StackFrame(true)), className + methodName + ": " + reader.Name + ": " + value);
                    break;

                case XML_Password:
                    value = GetXmlText(reader);
                    this.Password = value;
                    Debugging.TRACE_EVENT(TraceEventType.Information, new StackTrace(new StackFrame(true)), className + methodName + ": " + reader.Name + ": ****");
                    break;

                case XML_DefaultCachePolicy:
                    value = GetXmlText(reader);
                    // Text that is not an integer, e.g. "abc", makes Int32.Parse throw. The empty
                    // catch then leaves this BypassCache value. Any integer, in range or not, is
                    // cast to the enum without a check.
                    RequestCacheLevel level = RequestCacheLevel.BypassCache;
                    try
                    {
                        level = (RequestCacheLevel)Int32.Parse(value);
                    }
                    catch
                    {

                    }
                    this.DefaultCachePolicy = new RequestCachePolicy(level);
                    Debugging.TRACE_EVENT(TraceEventType.Information, new StackTrace(new StackFrame(true)), className + methodName + ": " + reader.Name + ": " + value);
                    break;

                case XML_ClientCertificates:
                    value = GetXmlText(reader);
                    // An empty element leaves the current collection, normally the shared default,
                    // untouched.
                    if (String.IsNullOrEmpty(value))
                    {
                        break;
                    }

                    // The element text is the file name of the one certificate installed.
                    X509Certificate cert = new X509Certificate(value);
                    // A new collection replaces the property rather than adding to it, so the
                    // shared DEFAULT_CLIENT_CERTIFICATES is not changed.
                    X509CertificateCollection certCollection = new X509CertificateCollection();
                    certCollection.Add(cert);
                    this.ClientCertificates = certCollection;
                    Debugging.TRACE_EVENT(TraceEventType.Information, new StackTrace(new StackFrame(true)), className + methodName + ": " + reader.Name + ": " + value);
                    break;

                case XML_EnableSsl:
                    value = GetXmlText(reader);
                    // bool.Parse accepts true or false in any letter case and throws
                    // FormatException on anything else. Nothing here catches it, unlike the
                    // cache-level case.
                    this.EnableSsl = bool.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, new StackTrace(new StackFrame(true)), className + methodName + ": " + reader.Name + ": " + value);
                    break;

                case XML_KeepAlive:
                    value = GetXmlText(reader);
                    this.KeepAlive = bool.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, new StackTrace(new StackFrame(true)), className + methodName + ": " + reader.Name + ": " + value);
                    break;

                case XML_Proxy:
                    value = GetXmlText(reader);
                    // Empty text clears the proxy, matching WriteXml, which writes no Proxy
                    // element when there is none.
                    if (String.IsNullOrEmpty(value))
                    {
                        this.Proxy = null;
                        break;
                    }

                    // The text is taken as the proxy address. Text that is not a valid URI makes
                    // the WebProxy constructor throw.
                    this.Proxy = new WebProxy(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, new StackTrace(new StackFrame(true)), className + methodName + ": " + reader.Name + ": " + value);
                    break;

                case XML_ReadWriteTimeout:
                    value = GetXmlText(reader);
                    // int.Parse throws on non-numeric text, and the exception propagates to the
                    // caller, as in the Timeout case.
                    this.ReadWriteTimeout = int.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, new StackTrace(new StackFrame(true)), className + methodName + ": " + reader.Name + ": " + value);
                    break;

                case XML_Timeout:
                    value = GetXmlText(reader);
                    this.Timeout = int.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, new StackTrace(new StackFrame(true)), className + methodName + ": " + reader.Name + ": " + value);
                    break;

                case XML_UseBinary:
                    value = GetXmlText(reader);
                    this.UseBinary = bool.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, new StackTrace(new StackFrame(true)), className + methodName + ": " + reader.Name + ": " + value);
                    break;

                case XML_UsePassive:
                    value = GetXmlText(reader);
                    this.UsePassive = bool.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, new StackTrace(new StackFrame(true)), className + methodName + ": " + reader.Name + ": " + value);
                    break;

                default:
                    // Unknown elements are logged with their text and otherwise ignored.
                    Debugging.TRACE_EVENT(TraceEventType.Information, new StackTrace(new StackFrame(true)), className + methodName + ": " + reader.Name + ": " + GetXmlText(reader));
                    break;
            }
        }

        /// <summary>
        /// Hashtable.Add throws ArgumentException on a key that already exists, so the table passed
        /// in must not hold any of these names yet. Timeouts and the cache level go in as boxed
        /// ints, and flags as boxed bools.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            const string methodName = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, new StackTrace(new StackFrame(true)), className + methodName);
            hashtable.Add(XML_UserName, this.UserName);
            hashtable.Add(XML_Password, this.Password);
            hashtable.Add(XML_DefaultCachePolicy, ((int)this.DefaultCachePolicy.Level));

            hashtable.Add(XML_EnableSsl, this.EnableSsl);
            hashtable.Add(XML_KeepAlive, this.KeepAlive);

            if (this.Proxy != null)
            {
                var proxy = (WebProxy)this.Proxy;
                hashtable.Add(XML_Proxy, proxy.Address.ToString());
            }

            hashtable.Add(XML_ReadWriteTimeout, this.ReadWriteTimeout);
            hashtable.Add(XML_Timeout, this.Timeout);
            hashtable.Add(XML_UseBinary, this.UseBinary);
            hashtable.Add(XML_UsePassive, this.UsePassive);
        }

        /// <summary>
        /// Applies a single entry per call. The key must be a string, or the cast throws
        /// InvalidCastException.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            const string methodName = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, new StackTrace(new StackFrame(true)), className + methodName);

            string field = (string)entry.Key;
            string value = string.Empty;

            switch (field)
            {
                case XML_UserName:
                    this.UserName = (string)entry.Value;
                    break;

                case XML_Password:
                    this.Password = (string)entry.Value;
                    break;

                case XML_DefaultCachePolicy:
                    RequestCacheLevel level = RequestCacheLevel.BypassCache;
                    try
                    {
                        // Expects the number as a boxed double, as a JSON number yields. Unboxing
                        // any other boxed type, including a boxed int, throws
                        // InvalidCastException, which the empty catch turns into BypassCache. A
                        // fraction is truncated, e.g. 3.9 becomes 3.
                        level = (RequestCacheLevel)(int)(double)entry.Value;
                    }
                    catch
                    {

                    }
                    this.DefaultCachePolicy = new RequestCachePolicy(level);
                    break;

                case XML_ClientCertificates:
                    value = (string)entry.Value;
                    if (String.IsNullOrEmpty(value))
                    {
                        break;
                    }

                    X509Certificate cert = new X509Certificate(value);
                    X509CertificateCollection certCollection = new X509CertificateCollection();
                    certCollection.Add(cert);
                    this.ClientCertificates = certCollection;
                    break;

                case XML_EnableSsl:
                    // The value must be a boxed bool. A string such as "true" fails the cast and
                    // throws, with no catch in this method.
                    this.EnableSsl = (bool)entry.Value;
                    break;

                case XML_KeepAlive:
                    this.KeepAlive = (bool)entry.Value;
                    break;

                case XML_Proxy:
                    value = (string)entry.Value;
                    if (String.IsNullOrEmpty(value))
                    {
                        this.Proxy = null;
                        break;
                    }

                    this.Proxy = new WebProxy(value);
                    break;

                case XML_ReadWriteTimeout:
                    // Same boxed-double rule as the cache level, but uncaught here, e.g. 300000.0
                    // becomes 300000.
                    this.ReadWriteTimeout = (int)(double)entry.Value;
                    break;

                case XML_Timeout:
                    this.Timeout = (int)(double)entry.Value;
                    break;

                case XML_UseBinary:
                    this.UseBinary = (bool)entry.Value;
                    break;

                case XML_UsePassive:
                    this.UsePassive = (bool)entry.Value;
                    break;

                default:
                    // Unknown keys are logged at Error level without the key or value and are
                    // otherwise ignored.
                    Debugging.TRACE_EVENT(TraceEventType.Error, new StackTrace(new StackFrame(true)), className + methodName);
                    break;
            }
        }
    }
}
