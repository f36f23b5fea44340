using System;
using System.ComponentModel;

namespace CommonLibrary.Protocol.XML.CAP
{


    /// <summary>
    /// An severity code indicating the severity of conditions indicated by the 
    /// </summary>
    public enum HSAS
    {
        /// <summary>
        /// Severe, imminent hazard with high probability
        /// </summary>
        [Description("Severe")]
        RED,
        /// <summary>
        /// Significant hazard with moderate to high probability
        /// </summary>
        [Description("High")]
        ORANGE,
        /// <summary>
        /// Potential hazard, but either uncertain or low probability in short run
        /// </summary>
        [Description("Elevated")]
        YELLOW,
        /// <summary>
        /// Potential hazard and intentions currently unknown
        /// </summary>
        [Description("Guarded")]
        BLUE,
        /// <summary>
        /// Minimal threat is greater than the assumed or normal baseline security risk
        /// </summary>
        [Description("Low")]
        GREEN
    }

    /// <summary>
    /// Set of specific codes for predefined events defined by the FCC Part 11 for EAS
    /// </summary>
    public enum SameEventCodes
    {
        /// <summary>
        /// Administrative Message
        /// </summary>
        [Description("Administrative Message")]
        ADR,
        /// <summary>
        /// Avalanche Watch
        /// </summary>
        [Description("Avalanche Watch")]
        AVA,
        /// <summary>
        /// Avalanche Warning
        /// </summary>
        [Description("Avalanche Warning")]
        AVW,
        /// <summary>
        /// Blizzard Warning
        /// </summary>
        [Description("Blizzard Warning")]
        BZW,
        /// <summary>
        /// Child Abduction Emergency
        /// </summary>
        [Description("Child Abduction Emergency")]
        CAE,
        /// <summary>
        /// Civil Danger Warning
        /// </summary>
        [Description("Civil Danger Warning")]
        CDW,
        /// <summary>
        /// Civil Emergency Message
        /// </summary>
        [Description("Civil Emergency Message")]
        CEM,
        /// <summary>
        /// Coastal Flood Watch
        /// </summary>
        [Description("Coastal Flood Watch")]
        CFA,
        /// <summary>
        /// Coastal Flood Warning
        /// </summary>
        [Description("Coastal Flood Warning")]
        CFW,
        /// <summary>
        /// Demonstration Message
        /// </summary>
        [Description("Demonstration Message")]
        DMO,
        /// <summary>
        /// Dust Storm Warning
        /// </summary>
        [Description("Dust Storm Warning")]
        DSW,
        /// <summary>
        /// Emergency Action Notification
        /// </summary>
        [Description("Emergency Action Notification")]
        EAN,
        /// <summary>
        /// Emergency Action Termination
        /// </summary>
        [Description("Emergency Action Termination")]
        EAT,
        /// <summary>
        /// Earthquake Warning
        /// </summary>
        [Description("Earthquake Warning")]
        EQW,
        /// <summary>
        /// Evacuation Immediate
        /// </summary>
        [Description("Evacuation Immediate")]
        EVI,
        /// <summary>
        /// Flash Flood Watch 
        /// </summary> 
        [Description("Flash Flood Watch")]
        FFA,
        /// <summary>
        /// Flash Flood Statement      
        /// </summary>             
        [Description("Flash Flood Statement")]
        FFS,
        /// <summary>
        /// Flash Flood Warning       
        /// </summary>
        [Description("Flash Flood Warning")]
        FFW,
        /// <summary>
        /// Flood Watch
        /// </summary>
        [Description("Flood Watch")]
        FLA,
        /// <summary>
        /// Flood Statement
        /// </summary>
        [Description("Flood Statement")]
        FLS,
        /// <summary>
        /// Flood Warning
        /// </summary>
        [Description("Flood Warning")]
        FLW,
        /// <summary>
        /// Fire Warning
        /// </summary>
        [Description("Fire Warning")]
        FRW,
        /// <summary>
        /// Flash Freeze Warning
        /// </summary>
        [Description("Flash Freeze Warning")]
        FSW,
        /// <summary>
        /// Freeze Warning
        /// </summary>
        [Description("Freeze Warning")]
        FZW,
        /// <summary>
        /// Hurricane Local Statement
        /// </summary>
        [Description("Hurricane Local Statement")]
        HLS,
        /// <summary>
        /// Hazardous Materials Warning
        /// </summary>
        [Description("Hazardous Materials Warning")]
        HMW,
        /// <summary>
        /// Hurricane Watch
        /// </summary>
        [Description("Hurricane Watch")]
        HUA,
        /// <summary>
        /// Hurricane Warning
        /// </summary>
        [Description("Hurricane Warning")]
        HUW,
        /// <summary>
        /// High Wind Watch
        /// </summary>
        [Description("High Wind Watch")]
        HWA,
        /// <summary>
        /// High Wind Warning
        /// </summary>
        [Description("High Wind Warning")]
        HWW,
        /// <summary>
        /// Local Area Emergency
        /// </summary>
        [Description("Local Area Emergency")]
        LAE,
        /// <summary>
        /// Law Enforcement Warning
        /// </summary>
        [Description("Law Enforcement Warning")]
        LEW,
        /// <summary>
        /// National Audible Test
        /// </summary>
        [Description("National Audible Test")]
        NAT,
        /// <summary>
        /// National Information Center Statement
        /// </summary>
        [Description("National Information Center Statement")]
        NIC,
        /// <summary>
        /// Network Message Notification
        /// </summary>
        [Description("Network Message Notification")]
        NMN,
        /// <summary>
        /// National Periodic Test
        /// </summary>
        [Description("National Periodic Test")]
        NPT,
        /// <summary>
        /// National Silent Test
        /// </summary>
        [Description("National Silent Test")]
        NST,
        /// <summary>
        /// Nuclear Power Plant Warning
        /// </summary>
        [Description("Nuclear Power Plant Warning")]
        NUW,
        /// <summary>
        /// Radiological Hazard Warning
        /// </summary>
        [Description("Radiological Hazard Warning")]
        RHW,
        /// <summary>
        /// Required Monthly Test
        /// </summary>
        [Description("Required Monthly Test")]
        RMT,
        /// <summary>
        /// Required Weekly Test
        /// </summary>
        [Description("Required Weekly Test")]
        RWT,
        /// <summary>
        /// Special Marine Warning
        /// </summary>
        [Description("Special Marine Warning")]
        SMW,
        /// <summary>
        /// Special Weather Statement
        /// </summary>
        [Description("Special Weather Statement")]
        SPS,
        /// <summary>
        /// Shelter In-place Warning
        /// </summary>
        [Description("Shelter In-place Warning")]
        SPW,
        /// <summary>
        /// Severe Thunderstorm Watch
        /// </summary>
        [Description("Severe Thunderstorm Watch")]
        SVA,
        /// <summary>
        /// Severe Thunderstorm Warning
        /// </summary>
        [Description("Severe Thunderstorm Warning")]
        SVR,
        /// <summary>
        /// Severe Weather Statement
        /// </summary>
        [Description("Severe Weather Statement")]
        SVS,
        /// <summary>
        /// Tornado Watch
        /// </summary>
        [Description("Tornado Watch")]
        TOA,
        /// <summary>
        /// 911 Telephone Outage Emergency
        /// </summary>
        [Description("911 Telephone Outage Emergency")]
        TOE,
        /// <summary>
        /// Tornado Warning
        /// </summary>
        [Description("Tornado Warning")]
        TOR,
        /// <summary>
        /// Tropical Storm Watch
        /// </summary>
        [Description("Tropical Storm Watch")]
        TRA,
        /// <summary>
        /// Tropical Storm Warning
        /// </summary>
        [Description("Tropical Storm Warning")]
        TRW,
        /// <summary>
        /// Tsunami Watch
        /// </summary>
        [Description("Tsunami Watch")]
        TSA,
        /// <summary>
        /// Tsunami Warning
        /// </summary>
        [Description("Tsunami Warning")]
        TSW,
        /// <summary>
        /// Volcano Warning
        /// </summary>
        [Description("Volcano Warning")]
        VOW,
        /// <summary>
        /// Winter Storm Watch
        /// </summary>
        [Description("Winter Storm Watch")]
        WSA,
        /// <summary>
        /// Winter Storm Warning
        /// </summary>
        [Description("Winter Storm Warning")]
        WSW,
        /// <summary>
        /// An unrecognized watch
        /// </summary>
        [Description("Unrecognized Watch")]
        xxA,
        /// <summary>
        /// An unrecognized emergency
        /// </summary>
        [Description("Unrecognized Emergency")]
        xxE,
        /// <summary>
        /// An unrecognized statement
        /// </summary>
        [Description("Unrecognized Statement")]
        xxS,
        /// <summary>
        /// An unrecognized warning
        /// </summary>
        [Description("Unrecognized Warning")]
        xxW,
        /// <summary>
        /// Transmitter Backup on
        /// </summary>
        [Description("Transmitter backup on")]
        TXB,
        /// <summary>
        /// Transmitter Carrier Off
        /// </summary>
        [Description("Transmitter carrier off")]
        TXF,
        /// <summary>
        /// Transmitter Carrier On
        /// </summary>
        [Description("Transmitter carrier on")]
        TXO,
        /// <summary>
        /// Transmitter Primary On
        /// </summary>
        [Description("Transmitter primary on")]
        TXP,
        /// <summary>
        /// Biological Hazard Warning
        /// </summary>
        [Description("Biological Hazard Warning")]
        BHW,
        /// <summary>
        /// Boil Water Warning
        /// </summary>
        [Description("Boil Water Warning")]
        BWW,
        /// <summary>
        /// Chemical Hazard Warning
        /// </summary>
        [Description("Chemical Hazard Warning")]
        CHW,
        /// <summary>
        /// Contaminated Water Warning
        /// </summary>
        [Description("Contaminated Water Warning")]
        CWW,
        /// <summary>
        /// Dam Watch
        /// </summary>
        [Description("Dam Watch")]
        DBA,
        /// <summary>
        /// Dam Break Warning
        /// </summary>
        [Description("Dam Break Warning")]
        DBW,
        /// <summary>
        /// Contagious Disease Warning
        /// </summary>
        [Description("Contagious Disease Warning")]
        DEW,
        /// <summary>
        /// Evacuation Watch
        /// </summary>
        [Description("Evacuation Watch")]
        EVA,
        /// <summary>
        /// Food Contamination Warning
        /// </summary>
        [Description("Food Contamination Warning")]
        FCW,
        /// <summary>
        /// Iceberg Warning
        /// </summary>
        [Description("Iceberg Warning")]
        IBW,
        /// <summary>
        /// Industrial Fire Warning
        /// </summary>
        [Description("Industrial Fire Warning")]
        IFW,
        /// <summary>
        /// Land Slide Warning
        /// </summary>
        [Description("Land Slide Warning")]
        LSW,
        /// <summary>
        /// Power Outage Statement
        /// </summary>
        [Description("Power Outage Statement")]
        POS,
        /// <summary>
        /// Wild Fire Watch
        /// </summary>
        [Description("Wild Fire Watch")]
        WFA,
        /// <summary>
        /// Wild Fire Warning
        /// </summary>
        [Description("Wild Fire Warning")]
        WFW,
        /// <summary>
        /// Members after WFW take no explicit numbers, so they continue the implicit count from the
        /// list above. Inserting, removing or reordering any member before this point shifts the
        /// numeric value of every later one. That matters wherever these values are stored or
        /// compared as integers. Here the Description is a readable name rather than the code
        /// itself.
        /// </summary>
        [Description("National Weather Service")]
        NWS,
        /// <summary>
        /// The Description for this and the next few members repeats the member name. Any display
        /// built from the Description attribute will therefore show the bare code.
        /// </summary>
        [Description("SCY")]
        SCY,
        [Description("BHS")]
        BHS,
        [Description("FAY")]
        FAY,
        [Description("MWS")]
        MWS,
        [Description("HTY")]
        HTY
    }

    /// <summary>
    /// Defines a numeric code for identifying geographical regions for EAS purposes
    /// </summary>
    public enum FipsStateCodes
    {
        /// <summary>
        /// Every member in this enum has an explicit number, so declaration order does not affect
        /// values. Gaps in the numbering are deliberate skips, not missing entries. Parsing an
        /// unlisted number such as 3 still gives a FipsStateCodes value, but it has no name and no
        /// Description. The Description attribute carries the readable state or region name shown
        /// in place of the two-letter member name.
        /// </summary>
        [Description("Alabama")]
        AL = 0,
        [Description("Alaska")]
        AK = 2,
        [Description("Arizona")]
        AZ = 4,
        [Description("Arkansas")]
        AR = 5,
        [Description("California")]
        CA = 6,
        [Description("Colorado")]
        CO = 8,
        [Description("Connecticut")]
        CT = 9,
        [Description("Delaware")]
        DE = 10,
        [Description("District of Columbia")]
        DC = 11,
        [Description("Florida")]
        FL = 12,
        [Description("Georgia")]
        GA = 13,
        [Description("Hawaii")]
        HI = 15,
        [Description("Idaho")]
        ID = 16,
        [Description("Illinois")]
        IL = 17,
        [Description("Indiana")]
        IN = 18,
        [Description("Iowa")]
        IA = 19,
        [Description("Kansas")]
        KS = 20,
        [Description("Kentucky")]
        KY = 21,
        [Description("Louisiana")]
        LA = 22,
        [Description("Maine")]
        ME = 23,
        [Description("Maryland")]
        MD = 24,
        [Description("Massachusetts")]
        MA = 25,
        [Description("Michigan")]
        MI = 26,
        [Description("Minnesota")]
        MN = 27,
        [Description("Mississippi")]
        MS = 28,
        [Description("Missouri")]
        MO = 29,
        [Description("Montana")]
        MT = 30,
        [Description("Nebraska")]
        NE = 31,
        [Description("Nevada")]
        NV = 32,
        [Description("New Hampshire")]
        NH = 33,
        [Description("New Jersey")]
        NJ = 34,
        [Description("New Mexico")]
        NM = 35,
        [Description("New York")]
        NY = 36,
        [Description("North Carolina")]
        NC = 37,
        [Description("North Dakota")]
        ND = 38,
        [Description("Ohio")]
        OH = 39,
        [Description("Oklahoma")]
        OK = 40,
        [Description("Oregon")]
        OR = 41,
        [Description("Pennsylvania")]
        PA = 42,
        [Description("Rhode Island")]
        RI = 44,
        [Description("South Carolina")]
        SC = 45,
        [Description("South Dakota")]
        SD = 46,
        [Description("Tennessee")]
        TN = 47,
        [Description("Texas")]
        TX = 48,
        [Description("Utah")]
        UT = 49,
        [Description("Vermont")]
        VT = 50,
        [Description("Virginia")]
        VA = 51,
        [Description("Washington")]
        WA = 53,
        [Description("West Virginia")]
        WV = 54,
        [Description("Wisconsin")]
        WI = 55,
        [Description("Wyoming")]
        WY = 56,
        /// <summary>
        /// AS and FM share the value 60, so the runtime cannot tell them apart once cast to a
        /// number. Enum.ToString or Enum.GetName on 60 returns one of the two names, and which one
        /// is not guaranteed. Looking up the Description of a value of 60 may therefore show either
        /// "American Samoa" or "Federated States of Micronesia". Comparing against
        /// FipsStateCodes.FM is true for an AS value and the reverse.
        /// </summary>
        [Description("American Samoa")]
        AS = 60,
        [Description("Federated States of Micronesia")]
        FM = 60,
        [Description("Guam")]
        GU = 66,
        [Description("Johnston Atoll")]
        Johnston_Atoll = 67,
        [Description("Marshall Islands")]
        MH = 68,
        [Description("Northern Mariana Islands")]
        MP = 69,
        [Description("Palau")]
        PW = 70,
        [Description("Midway Islands")]
        Midway_Islands = 71,
        /// <summary>
        /// PR's Description differs from the pattern of every other state or territory entry here.
        /// A caller that falls back to the member name when the Description is empty would show
        /// "PR".
        /// </summary>
        [Description("")]
        PR = 72,
        [Description("U.S. Minor Outlying Islands")]
        UM = 74,
        [Description("Navassa Island")]
        Navassa_Island = 76,
        [Description("Virgin Islands of the U.S.")]
        VI = 78,
        [Description("Wake Island")]
        Wake_Island = 79,
        [Description("Baker Island")]
        Baker_Island = 81,
        [Description("Howland Island")]
        Howland_Island = 84,
        [Description("Jarvis Island")]
        Jarvis_Island = 86,
        [Description("Kingman Reef")]
        Kingman_Reef = 89,
        [Description("Palmyra Atoll")]
        Palmyra_Atoll = 95,
        /// <summary>
        /// From here the members are marine and lake regions, not states. Their values interleave
        /// with the territory numbers above, for example 57 to 59 sit between WY = 56 and AS = 60.
        /// Sorting by value mixes land and water regions. Any new entry must avoid reusing a number
        /// already taken, or it will alias as AS and FM do.
        /// </summary>
        [Description("Pacific coast from Washington to California")]
        Pacific_coast = 57,
        [Description("Alaskan coast")]
        Alaskan_coast = 58,
        [Description("Hawaiian coast")]
        Hawaiian_coast = 59,
        [Description("American Samoa waters")]
        American_Samoa_waters = 61,
        [Description("Mariana Islands waters (including Guam)")]
        Mariana_Island = 65,
        [Description("Atlantic coast from Maine to Virginia")]
        Atlantic_coast_north = 73,
        [Description("Atlantic coast from North Carolina to Florida, and the coasts of Puerto Rico and Virgin Islands")]
        Atlantic_coast_south = 75,
        [Description("Gulf of Mexico")]
        Gulf_of_Mexico = 77,
        /// <summary>
        /// The Great Lakes block runs 91 to 98 but skips 95. That value belongs to Palmyra_Atoll
        /// above, so both lists keep distinct numbers.
        /// </summary>
        [Description("Lake Superior")]
        Lake_Superior = 91,
        [Description("Lake Michigan")]
        Lake_Michigan = 92,
        [Description("Lake Huron")]
        Lake_Huron = 93,
        [Description("St. Clair River, Detroit River, and Lake St. Clair")]
        St_Clair = 94,
        [Description("Lake Erie")]
        Lake_Erie = 96,
        [Description("Niagara River and Lake Ontario")]
        Niagara_River = 97,
        [Description("St. Lawrence River")]
        St_Lawrence_River = 98,
        /// <summary>
        /// These last four values pass 99, so 100 to 102 need three decimal digits. Formatting a
        /// value with a fixed two-digit pattern such as "D2" yields "100", not two characters. Any
        /// code that assumes a two-digit region number would read these wrongly. Their Descriptions
        /// only repeat the member names.
        /// </summary>
        [Description("AM")]
        AM = 99,
        [Description("AN")]
        AN = 100,
        [Description("LH")]
        LH = 101,
        [Description("PH")]
        PH = 102,
    }

    /// <summary>
    /// Identifies an alert level for a national emergency alert
    /// </summary>
    public enum NTAS
    {
        /// <summary>
        /// Members take implicit values, so elevated is 0 and imminent is 1. Reordering them swaps
        /// the stored numbers. The member name and the readable text differ: imminent displays as
        /// "Severe". Code matching on the displayed text must use the Description, not the name.
        /// </summary>
        [Description("Elevated")]
        elevated,
        /// <summary>
        /// This is the higher of the two levels. With only two members, any integer other than 0 or
        /// 1 cast to NTAS has no name and no Description.
        /// </summary>
        [Description("Severe")]
        imminent
    }
}
