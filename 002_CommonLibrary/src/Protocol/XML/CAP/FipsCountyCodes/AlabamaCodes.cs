/*
 * Defines one int-backed enum that pairs display names, held in Description attributes, with small
 * numeric codes. There are no methods, so all behaviour comes from how calling code reads the
 * enum. Place entries, county entries, tribal entries, a second alphabetical run of places and a
 * final zero-valued state entry all share one value space. Many members hold the same number, so
 * turning a member into a number loses nothing, but turning a number back into a member lands on
 * only one of the names that share it. Every value is written out explicitly, so inserting or
 * reordering members never shifts an existing value.
 */
using System;
using System.Windows.Forms;

using System.ComponentModel;

namespace CommonLibrary.Protocol.XML.CAP.FipsCountyCodes
{
    /// <summary>
    /// The underlying type is int by default. Member names must be unique, so repeats of a place
    /// carry trailing underscores (Arab, Arab_), while values may repeat freely. A cast such as
    /// (AlabamaCodes)73 compiles and equals Adamsville, Bessemer, Birmingham, Jefferson and many
    /// others. ToString on it returns one of those names, and the enum does not control which.
    /// Enum.IsDefined is true for 73 but false for 2, because 0 is the only even value any member
    /// holds.
    /// </summary>
    public enum AlabamaCodes
    {
        /// <summary>
        /// C# has no octal literals, so 067 is decimal sixty-seven, not fifty-five. The leading
        /// zero only pads to three digits, and a tribal entry written as 97 holds the same value as
        /// 097. Abbeville therefore compares equal to Henry, Headland, Haleburg, Newville and
        /// Dothan_, which are all 067.
        /// </summary>
        [Description("Abbeville")]
        Abbeville = 067,

        /// <summary>
        /// 073 is the value of the county member Jefferson further down. Adamsville and every other
        /// member set to 073 are the same enum value, and switch labels cannot use two of them in
        /// one switch, because duplicate case values fail to compile.
        /// </summary>
        [Description("Adamsville")]
        Adamsville = 073,

        [Description("Alabaster")]
        Alabaster = 117,

        [Description("Albertville")]
        Albertville = 095,

        [Description("Alexander City")]
        Alexander_City = 123,

        [Description("Aliceville")]
        Aliceville = 107,

        [Description("Andalusia")]
        Andalusia = 039,

        [Description("Anniston")]
        Anniston = 015,


        /// <summary>
        /// Arab is 043, the value of Cullman_. Arab_ on the next entry is 095, the value of
        /// Marshall. Both carry the Description "Arab", so a list built from Description text shows
        /// two identical labels that differ only in their number.
        /// </summary>
        [Description("Arab")]
        Arab = 043,

        /// <summary>
        /// The trailing underscore exists only to make the identifier unique; the Description text
        /// is unchanged. Code that parses by name must use "Arab_", because Enum.Parse reads
        /// identifiers, not Description text.
        /// </summary>
        [Description("Arab")]
        Arab_ = 095,


        [Description("Ashville")]
        Ashville = 115,

        [Description("Athens")]
        Athens = 083,

        [Description("Atmore")]
        Atmore = 053,

        [Description("Attalla")]
        Attalla = 055,

        [Description("Auburn")]
        Auburn = 081,


        [Description("Bay Minette")]
        Bay_Minette = 003,

        [Description("Bayou La Batre")]
        Bayou_La_Batre = 097,

        /// <summary>
        /// Bessemer, Birmingham and Adamsville are all 073. AlabamaCodes.Bessemer ==
        /// AlabamaCodes.Birmingham is therefore true, and neither a comparison nor a dictionary
        /// keyed on the enum can keep them apart.
        /// </summary>
        [Description("Bessemer")]
        Bessemer = 073,

        [Description("Birmingham")]
        Birmingham = 073,

        /// <summary>
        /// Birmingham_ is 117, the value of Shelby. Together with Birmingham at 073, the display
        /// name "Birmingham" maps to two numbers, so a lookup from Description text back to a value
        /// has more than one answer.
        /// </summary>
        [Description("Birmingham")]
        Birmingham_ = 117,

        [Description("Boaz")]
        Boaz = 055,

        [Description("Boaz")]
        Boaz_ = 095,


        [Description("Brent")]
        Brent = 007,

        [Description("Brewton")]
        Brewton = 053,

        [Description("Bridgeport")]
        Bridgeport = 071,

        [Description("Brighton")]
        Brighton = 073,

        [Description("Brundidge")]
        Brundidge = 109,


        [Description("Calera")]
        Calera = 021,

        [Description("Calera")]
        Calera_ = 117,

        [Description("Camden")]
        Camden = 131,


        [Description("Carbon Hill")]
        Carbon_Hill = 127,

        [Description("Center Point")]
        Center_Point = 073,

        [Description("Centre")]
        Centre = 019,

        [Description("Centreville")]
        Centreville = 007,

        [Description("Chelsea")]
        Chelsea = 117,

        [Description("Chickasaw")]
        Chickasaw = 097,

        [Description("Childersburg")]
        Childersburg = 121,

        [Description("Citronelle")]
        Citronelle = 097,

        [Description("Clanton")]
        Clanton = 021,

        /// <summary>
        /// Clay is a place set to 073, while the county entry with the same Description is Clay_ at
        /// 027. Matching on the text "Clay" alone cannot choose between the two numbers; the
        /// identifier or the value has to be used instead.
        /// </summary>
        [Description("Clay")]
        Clay = 073,

        [Description("Clio")]
        Clio = 005,

        [Description("Columbiana")]
        Columbiana = 117,

        [Description("Cordova")]
        Cordova = 127,

        [Description("Creola")]
        Creola = 097,

        /// <summary>
        /// Cullman here and the county Cullman_ share both the Description "Cullman" and the value
        /// 043. Once converted to the enum value, they are exactly the same thing.
        /// </summary>
        [Description("Cullman")]
        Cullman = 043,


        [Description("Dadeville")]
        Dadeville = 123,

        [Description("Daleville")]
        Daleville = 045,

        [Description("Daphne")]
        Daphne = 003,

        [Description("Decatur")]
        Decatur = 083,

        [Description("Decatur")]
        Decatur_ = 103,

        [Description("Demopolis")]
        Demopolis = 091,

        [Description("Dora")]
        Dora = 127,

        /// <summary>
        /// The three Dothan members are 045, 067 and 069, the values of Dale, Henry and Houston.
        /// Each further occurrence of a name adds one more underscore: Dothan, Dothan_, Dothan__.
        /// </summary>
        [Description("Dothan")]
        Dothan = 045,

        [Description("Dothan")]
        Dothan_ = 067,

        [Description("Dothan")]
        Dothan__ = 069,


        [Description("East Brewton")]
        East_Brewton = 053,


        [Description("Elba")]
        Elba = 031,

        [Description("Enterprise")]
        Enterprise = 031,

        [Description("Enterprise")]
        Enterprise_ = 045,

        [Description("Eufaula")]
        Eufaula = 005,

        [Description("Evergreen")]
        Evergreen = 035,


        [Description("Fairfield")]
        Fairfield = 073,

        [Description("Fairhope")]
        Fairhope = 003,

        [Description("Fayette")]
        Fayette = 057,

        [Description("Florence")]
        Florence = 077,

        [Description("Foley")]
        Foley = 003,

        [Description("Fort Payne")]
        Fort_Payne = 049,

        [Description("Fultondale")]
        Fultondale = 073,


        [Description("Gadsden")]
        Gadsden = 055,

        [Description("Gardendale")]
        Gardendale = 073,

        [Description("Geneva")]
        Geneva = 061,

        [Description("Glencoe")]
        Glencoe = 015,

        [Description("Glencoe")]
        Glencoe_ = 055,

        [Description("Graysville")]
        Graysville = 073,

        [Description("Greensboro")]
        Greensboro = 065,

        [Description("Greenville")]
        Greenville = 013,

        [Description("Guin")]
        Guin = 093,

        [Description("Gulf Shores")]
        Gulf_Shores = 003,

        [Description("Guntersville")]
        Guntersville = 095,


        [Description("Haleyville")]
        Haleyville = 093,

        [Description("Haleyville")]
        Haleyville_ = 133,

        [Description("Hamilton")]
        Hamilton = 093,

        [Description("Hanceville")]
        Hanceville = 043,

        [Description("Hartford")]
        Hartford = 061,

        [Description("Hartselle")]
        Hartselle = 103,

        [Description("Headland")]
        Headland = 067,

        [Description("Heflin")]
        Heflin = 029,

        [Description("Helena")]
        Helena = 073,

        [Description("Helena")]
        Helena_ = 117,

        [Description("Henagar")]
        Henagar = 049,

        [Description("Hokes Bluff")]
        Hokes_Bluff = 055,

        [Description("Homewood")]
        Homewood = 073,

        [Description("Hoover")]
        Hoover = 073,

        [Description("Hoover")]
        Hoover_ = 117,

        [Description("Hueytown")]
        Hueytown = 073,

        [Description("Huntsville")]
        Huntsville = 083,

        [Description("Huntsville")]
        Huntsville_ = 089,


        [Description("Indian Springs Village")]
        Indian_Springs_Village = 117,

        [Description("Irondale")]
        Irondale = 073,

        /// <summary>
        /// The place Jackson is 025, the value of Clarke, while the county Jackson_ further down is
        /// 071. The plain identifier is taken by the place because it is declared first, which is
        /// why the county gets the underscore.
        /// </summary>
        [Description("Jackson")]
        Jackson = 025,

        [Description("Jacksonville")]
        Jacksonville = 015,

        [Description("Jasper")]
        Jasper = 127,

        [Description("Jemison")]
        Jemison = 021,


        [Description("La Fayette")]
        La_Fayette = 017,

        [Description("Lanett")]
        Lanett = 017,

        /// <summary>
        /// Leeds appears three times, as 073, 115 and 117, matching Jefferson, St_Clair and Shelby.
        /// </summary>
        [Description("Leeds")]
        Leeds = 073,

        [Description("Leeds")]
        Leeds_ = 115,

        [Description("Leeds")]
        Leeds__ = 117,

        [Description("Lincoln")]
        Lincoln = 121,

        [Description("Linden")]
        Linden = 091,

        [Description("Lineville")]
        Lineville = 027,

        [Description("Lipscomb")]
        Lipscomb = 073,

        [Description("Livingston")]
        Livingston = 119,

        [Description("Luverne")]
        Luverne = 041,


        /// <summary>
        /// Madison is 083 (Limestone), Madison_ is 089 and the county Madison__ is also 089. The
        /// last two are the same value with the same Description, so only the first of the three is
        /// distinguishable by value.
        /// </summary>
        [Description("Madison")]
        Madison = 083,

        [Description("Madison")]
        Madison_ = 089,

        /// <summary>
        /// The place Marion is 105, the value of Perry, while the county with the same Description
        /// is Marion_ at 093.
        /// </summary>
        [Description("Marion")]
        Marion = 105,

        [Description("Midfield")]
        Midfield = 073,

        [Description("Millbrook")]
        Millbrook = 001,

        [Description("Millbrook")]
        Millbrook_ = 051,

        /// <summary>
        /// Mobile and the county Mobile_ are both 097. The tribal MOWA_Choctaw, written as 97, is
        /// equal to both as well.
        /// </summary>
        [Description("Mobile")]
        Mobile = 097,

        [Description("Monroeville")]
        Monroeville = 099,

        [Description("Montevallo")]
        Montevallo = 117,

        /// <summary>
        /// Montgomery and the county Montgomery_ are both 101, as is the tribal Poarch_Creek___.
        /// </summary>
        [Description("Montgomery")]
        Montgomery = 101,

        [Description("Moody")]
        Moody = 115,

        [Description("Moulton")]
        Moulton = 079,

        [Description("Mountain Brook")]
        Mountain_Brook = 073,

        [Description("Muscle Shoals")]
        Muscle_Shoals = 033,


        [Description("New Hope")]
        New_Hope = 089,

        [Description("Northport")]
        Northport = 125,


        [Description("Oneonta")]
        Oneonta = 009,

        [Description("Opelika")]
        Opelika = 081,

        [Description("Opp")]
        Opp = 039,

        [Description("Orange Beach")]
        Orange_Beach = 003,

        [Description("Oxford")]
        Oxford = 015,

        [Description("Oxford")]
        Oxford_ = 121,

        [Description("Ozark")]
        Ozark = 045,


        [Description("Pelham")]
        Pelham = 117,

        [Description("Pell City")]
        Pell_City = 115,

        [Description("Phenix City")]
        Phenix_City = 081,

        [Description("Phenix City")]
        Phenix_City_ = 113,

        [Description("Piedmont")]
        Piedmont = 015,

        [Description("Piedmont")]
        Piedmont_ = 019,

        [Description("Pinson")]
        Pinson = 073,

        [Description("Pleasant Grove")]
        Pleasant_Grove = 073,

        [Description("Prattville")]
        Prattville = 001,

        [Description("Prattville")]
        Prattville_ = 051,

        [Description("Prichard")]
        Prichard = 097,


        [Description("Rainbow City")]
        Rainbow_City = 055,

        [Description("Rainsville")]
        Rainsville = 049,

        [Description("Red Bay")]
        Red_Bay = 059,

        [Description("Roanoke")]
        Roanoke = 111,

        [Description("Robertsdale")]
        Robertsdale = 003,

        [Description("Russellville")]
        Russellville = 059,


        [Description("Samson")]
        Samson = 061,

        [Description("Saraland")]
        Saraland = 097,

        [Description("Satsuma")]
        Satsuma = 097,

        [Description("Scottsboro")]
        Scottsboro = 071,

        [Description("Selma")]
        Selma = 047,

        [Description("Sheffield")]
        Sheffield = 033,

        [Description("Slocomb")]
        Slocomb = 061,

        [Description("Smiths Station")]
        Smiths_Station = 081,

        [Description("Southside")]
        Southside = 015,

        [Description("Southside")]
        Southside_ = 055,

        [Description("Spanish Fort")]
        Spanish_Fort = 003,

        [Description("Springville")]
        Springville = 115,

        [Description("Stevenson")]
        Stevenson = 071,

        [Description("Sulligent")]
        Sulligent = 075,

        [Description("Sumiton")]
        Sumiton = 073,

        [Description("Sumiton")]
        Sumiton_ = 127,


        [Description("Sylacauga")]
        Sylacauga = 121,

        /// <summary>
        /// The place Talladega and the county Talladega_ are both 121, so they are interchangeable
        /// as values.
        /// </summary>
        [Description("Talladega")]
        Talladega = 121,

        [Description("Tallassee")]
        Tallassee = 051,

        [Description("Tallassee")]
        Tallassee_ = 123,

        [Description("Tarrant")]
        Tarrant = 073,

        [Description("Thomasville")]
        Thomasville = 025,

        [Description("Troy")]
        Troy = 109,

        [Description("Trussville")]
        Trussville = 073,

        [Description("Trussville")]
        Trussville_ = 115,

        /// <summary>
        /// The place Tuscaloosa and the county Tuscaloosa_ are both 125, so code that receives 125
        /// sees a single value covering both.
        /// </summary>
        [Description("Tuscaloosa")]
        Tuscaloosa = 125,

        [Description("Tuscumbia")]
        Tuscumbia = 033,

        [Description("Tuskegee")]
        Tuskegee = 087,


        [Description("Union Springs")]
        Union_Springs = 011,


        [Description("Valley")]
        Valley = 017,

        [Description("Valley Grande")]
        Valley_Grande = 047,

        [Description("Vernon")]
        Vernon = 075,

        [Description("Vestavia Hills")]
        Vestavia_Hills = 073,

        [Description("Vestavia Hills")]
        Vestavia_Hills_ = 117,


        [Description("Warrior")]
        Warrior = 073,

        [Description("Weaver")]
        Weaver = 015,

        [Description("Wetumpka")]
        Wetumpka = 051,

        [Description("Winfield")]
        Winfield = 057,

        [Description("Winfield")]
        Winfield_ = 093,


        [Description("York")]
        York = 119,

        //Counties
        [Description("Autauga")]
        Autauga = 001,

        /// <summary>
        /// The county run climbs by two from Autauga at 001 to Winston at 133, one member per odd
        /// number. A county whose plain name was already used by a place gets an underscore: Clay_,
        /// Cullman_, Fayette_, Geneva_, Jackson_, Madison__, Marion_, Mobile_, Montgomery_,
        /// Talladega_ and Tuscaloosa_.
        /// </summary>
        [Description("Baldwin")]
        Baldwin = 003,

        [Description("Barbour")]
        Barbour = 005,

        [Description("Bibb")]
        Bibb = 007,

        [Description("Blount")]
        Blount = 009,

        [Description("Bullock")]
        Bullock = 011,

        [Description("Butler")]
        Butler = 013,

        [Description("Calhoun")]
        Calhoun = 015,

        [Description("Chambers")]
        Chambers = 017,

        /// <summary>
        /// The county Cherokee keeps the plain identifier because it is declared before the place
        /// of the same name. That place, later in the second run, becomes Cherokee_ with value 033.
        /// </summary>
        [Description("Cherokee")]
        Cherokee = 019,

        [Description("Chilton")]
        Chilton = 021,

        [Description("Choctaw")]
        Choctaw = 023,

        [Description("Clarke")]
        Clarke = 025,

        [Description("Clay")]
        Clay_ = 027,

        [Description("Cleburne")]
        Cleburne = 029,

        [Description("Coffee")]
        Coffee = 031,

        [Description("Colbert")]
        Colbert = 033,

        [Description("Conecuh")]
        Conecuh = 035,

        [Description("Coosa")]
        Coosa = 037,

        [Description("Covington")]
        Covington = 039,

        [Description("Crenshaw")]
        Crenshaw = 041,

        [Description("Cullman")]
        Cullman_ = 043,

        [Description("Dale")]
        Dale = 045,

        [Description("Dallas")]
        Dallas = 047,

        [Description("DeKalb")]
        DeKalb = 049,

        [Description("Elmore")]
        Elmore = 051,

        [Description("Escambia")]
        Escambia = 053,

        [Description("Etowah")]
        Etowah = 055,

        [Description("Fayette")]
        Fayette_ = 057,

        [Description("Franklin")]
        Franklin = 059,

        [Description("Geneva")]
        Geneva_ = 061,

        [Description("Greene")]
        Greene = 063,

        [Description("Hale")]
        Hale = 065,

        [Description("Henry")]
        Henry = 067,

        [Description("Houston")]
        Houston = 069,

        [Description("Jackson")]
        Jackson_ = 071,

        /// <summary>
        /// Jefferson at 073 is the value shared by the largest group of place entries in this enum.
        /// Any code that groups or deduplicates by value collapses all of them into one bucket.
        /// </summary>
        [Description("Jefferson")]
        Jefferson = 073,

        [Description("Lamar")]
        Lamar = 075,

        [Description("Lauderdale")]
        Lauderdale = 077,

        [Description("Lawrence")]
        Lawrence = 079,

        [Description("Lee")]
        Lee = 081,

        [Description("Limestone")]
        Limestone = 083,

        [Description("Lowndes")]
        Lowndes = 085,

        [Description("Macon")]
        Macon = 087,

        [Description("Madison")]
        Madison__ = 089,

        [Description("Marengo")]
        Marengo = 091,

        [Description("Marion")]
        Marion_ = 093,

        [Description("Marshall")]
        Marshall = 095,

        [Description("Mobile")]
        Mobile_ = 097,

        [Description("Monroe")]
        Monroe = 099,

        [Description("Montgomery")]
        Montgomery_ = 101,

        [Description("Morgan")]
        Morgan = 103,

        [Description("Perry")]
        Perry = 105,

        [Description("Pickens")]
        Pickens = 107,

        [Description("Pike")]
        Pike = 109,

        [Description("Randolph")]
        Randolph = 111,

        [Description("Russell")]
        Russell = 113,

        /// <summary>
        /// Shelby (117) is declared before St_Clair (115), breaking the ascending order of the
        /// county run. The values are explicit, so declaration order does not affect them, but
        /// Enum.GetValues sorts by value rather than by declaration.
        /// </summary>
        [Description("Shelby")]
        Shelby = 117,

        [Description("St. Clair")]
        St_Clair = 115,

        [Description("Sumter")]
        Sumter = 119,

        [Description("Talladega")]
        Talladega_ = 121,

        [Description("Tallapoosa")]
        Tallapoosa = 123,

        [Description("Tuscaloosa")]
        Tuscaloosa_ = 125,

        [Description("Walker")]
        Walker = 127,

        [Description("Washington")]
        Washington = 129,

        [Description("Wilcox")]
        Wilcox = 131,

        [Description("Winston")]
        Winston = 133,

        //Tribal Codes
        //Mowa Choctaw
        [Description("MOWA Choctaw")]
        MOWA_Choctaw = 97,

        /// <summary>
        /// Tribal entries are written without leading zeros. MOWA_Choctaw above is 97, equal to
        /// Mobile_. MOWA_Choctaw_ is 129, equal to Washington, so each tribal name is spread over
        /// the values of county entries.
        /// </summary>
        [Description("MOWA Choctaw")]
        MOWA_Choctaw_ = 129,

        //PoarchCreek
        [Description("Poarch Creek")]
        Poarch_Creek = 51,

        /// <summary>
        /// The four Poarch Creek members are 51, 53, 99 and 101, the values of Elmore, Escambia,
        /// Monroe and Montgomery_.
        /// </summary>
        [Description("Poarch Creek")]
        Poarch_Creek_ = 53,

        [Description("Poarch Creek")]
        Poarch_Creek__ = 99,

        [Description("Poarch Creek")]
        Poarch_Creek___ = 101,

        //Cher-O-Creek
        [Description("Cher-O-Creek")]
        Cher_O_Creek = 69,

        //Cherokee Tribe of Northeast Alabama
        [Description("Cherokee Tribe of Northeast Alabama")]
        Cherokee_Tribe_of_Northeast_Alabama = 95,

        //Echota Cherokee
        [Description("Echota Cherokee")]
        Echota_Cherokee = 43,

        /// <summary>
        /// Echota_Cherokee_ is 79 (Lawrence) and Echota_Cherokee__ is 89, equal to Madison_ and
        /// Madison__. The first Echota entry, at 43, equals Cullman_.
        /// </summary>
        [Description("Echota Cherokee")]
        Echota_Cherokee_ = 79,

        [Description("Echota Cherokee")]
        Echota_Cherokee__ = 89,

        //MaChis Lower Creek
        [Description("MaChis Lower Creek")]
        MaChis_Lower_Creek = 31,

        [Description("MaChis Lower Creek")]
        MaChis_Lower_Creek_ = 61,

        /// <summary>
        /// MaChis_Lower_Creek__ is 69, the same value as Cher_O_Creek and Houston. Two tribal
        /// entries with different Description text therefore collapse into one enum value.
        /// </summary>
        [Description("MaChis Lower Creek")]
        MaChis_Lower_Creek__ = 69,

        [Description("MaChis Lower Creek")]
        MaChis_Lower_Creek___ = 109,

        //Star Muskogee Creek
        [Description("Star Muskogee Creek")]
        Star_Muskogee_Creek = 41,

        /// <summary>
        /// Star_Muskogee_Creek_ is 109, the same as MaChis_Lower_Creek___ and Pike. As with 69, the
        /// number cannot tell which tribal Description was meant.
        /// </summary>
        [Description("Star Muskogee Creek")]
        Star_Muskogee_Creek_ = 109,

        //United Cherokee Ani-Yun-Wiya Nation
        [Description("United Cherokee Ani-Yun-Wiya Nation")]
        United_Cherokee_Ani_Yun_Wiya_Nation = 95,

        /// <summary>
        /// A second alphabetical run of places starts here. A new member must get an identifier
        /// unused anywhere in the enum, which is why later entries such as Butler_, Cherokee_,
        /// Elmore_ and Franklin_ carry underscores after the county names declared earlier.
        /// </summary>
        [Description("Addison")]
        Addison = 133,

        [Description("Akron")]
        Akron = 065,

        [Description("Allgood")]
        Allgood = 009,

        [Description("Altoona")]
        Altoona = 009,

        /// <summary>
        /// Altoona_ is 055 (Etowah), alongside Altoona at 009 (Blount), following the same
        /// underscore pattern as the first run.
        /// </summary>
        [Description("Altoona")]
        Altoona_ = 055,

        [Description("Anderson")]
        Anderson = 077,

        [Description("Ardmore")]
        Ardmore = 083,

        [Description("Argo")]
        Argo = 073,

        [Description("Argo")]
        Argo_ = 115,

        [Description("Ariton")]
        Ariton = 045,

        [Description("Arley")]
        Arley = 133,

        [Description("Ashford")]
        Ashford = 069,

        [Description("Ashland")]
        Ashland = 027,

        [Description("Autaugaville")]
        Autaugaville = 001,

        [Description("Avon")]
        Avon = 069,

        [Description("Babbie")]
        Babbie = 039,

        [Description("Baileyton")]
        Baileyton = 043,

        [Description("Bakerhill")]
        Bakerhill = 005,

        [Description("Banks")]
        Banks = 109,

        [Description("Bear Creek")]
        Bear_Creek = 093,

        [Description("Beatrice")]
        Beatrice = 099,

        [Description("Beaverton")]
        Beaverton = 075,

        [Description("Belk")]
        Belk = 057,

        [Description("Benton")]
        Benton = 085,

        [Description("Berry")]
        Berry = 057,

        [Description("Billingsley")]
        Billingsley = 001,

        [Description("Black")]
        Black = 061,

        [Description("Blountsville")]
        Blountsville = 009,

        [Description("Blue Springs")]
        Blue_Springs = 005,

        [Description("Boligee")]
        Boligee = 063,

        [Description("Bon Air")]
        Bon_Air = 121,

        [Description("Brantley")]
        Brantley = 041,

        [Description("Brilliant")]
        Brilliant = 093,

        [Description("Brookside")]
        Brookside = 073,

        [Description("Brookwood")]
        Brookwood = 125,

        /// <summary>
        /// Butler_ is 023, the value of Choctaw, while the county Butler is 013. The shared
        /// Description "Butler" therefore stands for two different numbers.
        /// </summary>
        [Description("Butler")]
        Butler_ = 023,

        [Description("Camp Hill")]
        Camp_Hill = 123,

        [Description("Cardiff")]
        Cardiff = 073,

        [Description("Carolina")]
        Carolina = 039,

        [Description("Carrollton")]
        Carrollton = 107,

        [Description("Castleberry")]
        Castleberry = 035,

        [Description("Cedar Bluff")]
        Cedar_Bluff = 019,

        [Description("Chatom")]
        Chatom = 129,

        /// <summary>
        /// Cherokee_ is 033, the value of Colbert, and not the 019 held by the county Cherokee.
        /// </summary>
        [Description("Cherokee")]
        Cherokee_ = 033,

        [Description("Clayhatchee")]
        Clayhatchee = 045,

        [Description("Clayton")]
        Clayton = 005,

        [Description("Cleveland")]
        Cleveland = 009,

        [Description("Coaling")]
        Coaling = 125,

        [Description("Coffee Springs")]
        Coffee_Springs = 061,

        [Description("Coffeeville")]
        Coffeeville = 025,

        [Description("Coker")]
        Coker = 125,

        [Description("Collinsville")]
        Collinsville = 019,

        [Description("Collinsville")]
        Collinsville_ = 049,

        [Description("Colony")]
        Colony = 043,

        [Description("Columbia")]
        Columbia = 069,

        [Description("Coosada")]
        Coosada = 051,

        [Description("Cottonwood")]
        Cottonwood = 069,

        [Description("County Line")]
        County_Line = 009,

        [Description("County Line")]
        County_Line_ = 073,

        [Description("Courtland")]
        Courtland = 079,

        [Description("Cowarts")]
        Cowarts = 069,

        [Description("Crossville")]
        Crossville = 049,

        [Description("Cuba")]
        Cuba = 119,

        [Description("Cusseta")]
        Cusseta = 017,

        [Description("Dauphin Island")]
        Dauphin_Island = 097,

        [Description("Daviston")]
        Daviston = 123,

        [Description("Dayton")]
        Dayton = 091,

        [Description("Deatsville")]
        Deatsville = 051,

        [Description("Detroit")]
        Detroit = 075,

        [Description("Dodge City")]
        Dodge_City = 043,

        [Description("Double Springs")]
        Double_Springs = 133,

        [Description("Douglas")]
        Douglas = 095,

        [Description("Dozier")]
        Dozier = 041,

        [Description("Dutton")]
        Dutton = 071,

        [Description("Eclectic")]
        Eclectic = 051,

        [Description("Edwardsville")]
        Edwardsville = 029,

        [Description("Elberta")]
        Elberta = 003,

        [Description("Eldridge")]
        Eldridge = 127,

        [Description("Elkmont")]
        Elkmont = 083,

        /// <summary>
        /// Elmore_ is 051, the same as the county Elmore, so the two members are equal values with
        /// equal Description text.
        /// </summary>
        [Description("Elmore")]
        Elmore_ = 051,

        [Description("Emelle")]
        Emelle = 119,

        [Description("Epes")]
        Epes = 119,

        [Description("Ethelsville")]
        Ethelsville = 107,

        [Description("Eutaw")]
        Eutaw = 063,

        [Description("Eva")]
        Eva = 103,

        [Description("Excel")]
        Excel = 099,

        [Description("Fairview")]
        Fairview = 043,

        [Description("Falkville")]
        Falkville = 103,

        [Description("Faunsdale")]
        Faunsdale = 091,

        [Description("Five Points")]
        Five_Points = 017,

        [Description("Flomaton")]
        Flomaton = 053,

        [Description("Florala")]
        Florala = 039,

        [Description("Forkland")]
        Forkland = 063,

        [Description("Fort Deposit")]
        Fort_Deposit = 085,

        /// <summary>
        /// Franklin_ is 087 (Macon), while the county Franklin is 059.
        /// </summary>
        [Description("Franklin")]
        Franklin_ = 087,

        [Description("Frisco City")]
        Frisco_City = 099,

        [Description("Fruithurst")]
        Fruithurst = 029,

        [Description("Fulton")]
        Fulton = 025,

        [Description("Fyffe")]
        Fyffe = 049,

        [Description("Gainesville")]
        Gainesville = 119,

        [Description("Gantt")]
        Gantt = 039,

        [Description("Garden City")]
        Garden_City = 009,

        [Description("Garden City")]
        Garden_City_ = 043,

        [Description("Gaylesville")]
        Gaylesville = 019,

        [Description("Geiger")]
        Geiger = 119,

        [Description("Georgiana")]
        Georgiana = 013,

        [Description("Geraldine")]
        Geraldine = 049,

        [Description("Gilbertown")]
        Gilbertown = 023,

        [Description("Glen Allen")]
        Glen_Allen = 057,

        [Description("Glen Allen")]
        Glen_Allen_ = 093,

        [Description("Glenwood")]
        Glenwood = 041,

        [Description("Goldville")]
        Goldville = 123,

        [Description("Good Hope")]
        Good_Hope = 043,

        [Description("Goodwater")]
        Goodwater = 037,

        [Description("Gordo")]
        Gordo = 107,

        [Description("Gordon")]
        Gordon = 069,

        [Description("Gordonville")]
        Gordonville = 085,

        [Description("Goshen")]
        Goshen = 109,

        [Description("Grant")]
        Grant = 095,

        [Description("Grimes")]
        Grimes = 045,

        [Description("Grove Hill")]
        Grove_Hill = 025,

        [Description("Gurley")]
        Gurley = 089,

        /// <summary>
        /// Identifiers cannot contain hyphens, spaces, periods or apostrophes, so the Description
        /// keeps the display form and the identifier replaces those characters with underscores or
        /// drops them. Examples are Gu-Win to Gu_Win, St. Florian to St_Florian and Jacksons' Gap
        /// to Jacksons_Gap.
        /// </summary>
        [Description("Gu-Win")]
        Gu_Win = 057,

        [Description("Gu-Win")]
        Gu_Win_ = 093,

        [Description("Hackleburg")]
        Hackleburg = 093,

        [Description("Haleburg")]
        Haleburg = 067,

        [Description("Hammondville")]
        Hammondville = 049,

        [Description("Harpersville")]
        Harpersville = 117,

        [Description("Hayden")]
        Hayden = 009,

        [Description("Hayneville")]
        Hayneville = 085,

        [Description("Heath")]
        Heath = 039,

        [Description("Highland Lake")]
        Highland_Lake = 009,

        [Description("Hillsboro")]
        Hillsboro = 079,

        [Description("Hobson City")]
        Hobson_City = 015,

        [Description("Hodges")]
        Hodges = 059,

        [Description("Holly Pond")]
        Holly_Pond = 043,

        [Description("Hollywood")]
        Hollywood = 071,

        [Description("Horn Hill")]
        Horn_Hill = 039,

        [Description("Hurtsboro")]
        Hurtsboro = 113,

        [Description("Hytop")]
        Hytop = 071,

        [Description("Ider")]
        Ider = 049,

        [Description("Jacksons' Gap")]
        Jacksons_Gap = 123,

        [Description("Kansas")]
        Kansas = 127,

        [Description("Kellyton")]
        Kellyton = 037,

        [Description("Kennedy")]
        Kennedy = 075,

        [Description("Killen")]
        Killen = 077,

        [Description("Kimberly")]
        Kimberly = 073,

        [Description("Kinsey")]
        Kinsey = 069,

        [Description("Kinston")]
        Kinston = 031,

        /// <summary>
        /// Lake_View (125) and Lakeview (049) are distinct members whose Description text differs
        /// only by a space. Any text matching that ignores whitespace would merge them.
        /// </summary>
        [Description("Lake View")]
        Lake_View = 125,

        [Description("Lakeview")]
        Lakeview = 049,

        [Description("Langston")]
        Langston = 071,

        [Description("Leesburg")]
        Leesburg = 019,

        [Description("Leighton")]
        Leighton = 033,

        [Description("Lester")]
        Lester = 083,

        [Description("Level Plains")]
        Level_Plains = 045,

        [Description("Lexington")]
        Lexington = 077,

        [Description("Libertyville")]
        Libertyville = 039,

        [Description("Lisman")]
        Lisman = 023,

        [Description("Littleville")]
        Littleville = 033,

        [Description("Loachapoka")]
        Loachapoka = 081,

        [Description("Lockhart")]
        Lockhart = 039,

        [Description("Locust Fork")]
        Locust_Fork = 009,

        [Description("Louisville")]
        Louisville = 005,

        [Description("Lowndesboro")]
        Lowndesboro = 085,

        [Description("Loxley")]
        Loxley = 003,

        [Description("Lynn")]
        Lynn = 133,

        [Description("Madrid")]
        Madrid = 069,

        [Description("Magnolia Springs")]
        Magnolia_Springs = 003,

        [Description("Malvern")]
        Malvern = 061,

        [Description("Maplesville")]
        Maplesville = 021,

        [Description("Margaret")]
        Margaret = 115,

        [Description("Maytown")]
        Maytown = 073,

        [Description("McIntosh")]
        McIntosh = 129,

        [Description("McKenzie")]
        McKenzie = 013,

        [Description("McKenzie")]
        McKenzie_ = 035,

        [Description("McMullen")]
        McMullen = 107,

        [Description("Memphis")]
        Memphis = 107,

        [Description("Mentone")]
        Mentone = 049,

        [Description("Midland City")]
        Midland_City = 045,

        [Description("Midway")]
        Midway = 011,

        [Description("Millport")]
        Millport = 075,

        [Description("Millry")]
        Millry = 129,

        [Description("Mooresville")]
        Mooresville = 083,

        [Description("Morris")]
        Morris = 073,

        [Description("Mosses")]
        Mosses = 085,

        [Description("Moundville")]
        Moundville = 065,

        [Description("Moundville")]
        Moundville_ = 125,

        [Description("Mount Vernon")]
        Mount_Vernon = 097,

        [Description("Mulga")]
        Mulga = 073,

        [Description("Munford")]
        Munford = 121,

        [Description("Myrtlewood")]
        Myrtlewood = 091,

        [Description("Napier Field")]
        Napier_Field = 045,

        [Description("Natural Bridge")]
        Natural_Bridge = 133,

        [Description("Nauvoo")]
        Nauvoo = 127,

        [Description("Nauvoo")]
        Nauvoo_ = 133,

        [Description("Nectar")]
        Nectar = 009,

        [Description("Needham")]
        Needham = 023,

        [Description("New Brockton")]
        New_Brockton = 031,

        [Description("New Site")]
        New_Site = 123,

        [Description("Newbern")]
        Newbern = 065,

        [Description("Newton")]
        Newton = 045,

        [Description("Newville")]
        Newville = 067,

        [Description("North Courtland")]
        North_Courtland = 079,

        [Description("North Johns")]
        North_Johns = 073,

        [Description("Notasulga")]
        Notasulga = 081,

        [Description("Notasulga")]
        Notasulga_ = 087,

        [Description("Oak Grove")]
        Oak_Grove = 121,

        [Description("Oak Hill")]
        Oak_Hill = 131,

        [Description("Oakman")]
        Oakman = 127,

        [Description("Odenville")]
        Odenville = 115,

        [Description("Ohatchee")]
        Ohatchee = 015,

        [Description("Onycha")]
        Onycha = 039,

        [Description("Orrville")]
        Orrville = 047,

        [Description("Owens Cross Roads")]
        Owens_Cross_Roads = 089,

        [Description("Paint Rock")]
        Paint_Rock = 071,

        [Description("Parrish")]
        Parrish = 127,

        [Description("Pennington")]
        Pennington = 023,

        [Description("Perdido Beach")]
        Perdido_Beach = 003,

        [Description("Petrey")]
        Petrey = 041,

        [Description("Phil Campbell")]
        Phil_Campbell = 059,

        [Description("Pickensville")]
        Pickensville = 107,

        [Description("Pike Road")]
        Pike_Road = 101,

        [Description("Pinckard")]
        Pinckard = 045,

        [Description("Pine Apple")]
        Pine_Apple = 131,

        [Description("Pine Hill")]
        Pine_Hill = 131,

        [Description("Pine Ridge")]
        Pine_Ridge = 049,

        [Description("Pisgah")]
        Pisgah = 071,

        /// <summary>
        /// Pleasant_Groves (071) is a separate member from Pleasant_Grove (073) in the first run,
        /// differing by one letter in both name and Description.
        /// </summary>
        [Description("Pleasant Groves")]
        Pleasant_Groves = 071,

        [Description("Pollard")]
        Pollard = 053,

        [Description("Powell")]
        Powell = 049,

        [Description("Priceville")]
        Priceville = 103,

        [Description("Providence")]
        Providence = 091,

        [Description("Ragland")]
        Ragland = 115,

        [Description("Ranburne")]
        Ranburne = 029,

        [Description("Red Level")]
        Red_Level = 039,

        [Description("Reece City")]
        Reece_City = 055,

        [Description("Reform")]
        Reform = 107,

        [Description("Rehobeth")]
        Rehobeth = 069,

        [Description("Repton")]
        Repton = 035,

        [Description("Ridgeville")]
        Ridgeville = 055,

        [Description("River Falls")]
        River_Falls = 039,

        [Description("Riverside")]
        Riverside = 115,

        [Description("Riverview")]
        Riverview = 053,

        [Description("Rockford")]
        Rockford = 037,

        [Description("Rogersville")]
        Rogersville = 077,

        [Description("Rosa")]
        Rosa = 009,

        [Description("Rutledge")]
        Rutledge = 041,

        [Description("Sand Rock")]
        Sand_Rock = 019,

        [Description("Sand Rock")]
        Sand_Rock_ = 049,

        [Description("Sanford")]
        Sanford = 039,

        [Description("Sardis City")]
        Sardis_City = 055,

        [Description("Sardis City")]
        Sardis_City_ = 095,

        [Description("Section")]
        Section = 071,

        [Description("Shiloh")]
        Shiloh = 049,

        [Description("Shorter")]
        Shorter = 087,

        [Description("Silas")]
        Silas = 023,

        [Description("Silverhill")]
        Silverhill = 003,

        [Description("Sipsey")]
        Sipsey = 127,

        [Description("Skyline")]
        Skyline = 071,

        [Description("Snead")]
        Snead = 009,

        [Description("Somerville")]
        Somerville = 103,

        [Description("South Vinemont")]
        South_Vinemont = 043,

        [Description("St. Florian")]
        St_Florian = 077,

        [Description("Steele")]
        Steele = 115,

        [Description("Summerdale")]
        Summerdale = 003,

        [Description("Susan Moore")]
        Susan_Moore = 009,

        [Description("Sweet Water")]
        Sweet_Water = 091,

        [Description("Sylvan Springs")]
        Sylvan_Springs = 073,

        [Description("Sylvania")]
        Sylvania = 049,

        [Description("Talladega Springs")]
        Talladega_Springs = 121,

        [Description("Taylor")]
        Taylor = 061,

        [Description("Taylor")]
        Taylor_ = 069,

        [Description("Thomaston")]
        Thomaston = 091,

        [Description("Thorsby")]
        Thorsby = 021,

        [Description("Town Creek")]
        Town_Creek = 079,

        [Description("Toxey")]
        Toxey = 023,

        [Description("Trafford")]
        Trafford = 009,

        [Description("Trafford")]
        Trafford_ = 073,

        [Description("Triana")]
        Triana = 089,

        [Description("Trinity")]
        Trinity = 103,

        [Description("Twin")]
        Twin = 093,

        [Description("Union")]
        Union = 063,

        [Description("Union Grove")]
        Union_Grove = 095,

        [Description("Uniontown")]
        Uniontown = 105,

        [Description("Valley Head")]
        Valley_Head = 049,

        [Description("Vance")]
        Vance = 007,

        [Description("Vance")]
        Vance_ = 125,

        [Description("Vina")]
        Vina = 059,

        [Description("Vincent")]
        Vincent = 115,

        [Description("Vincent")]
        Vincent_ = 117,

        /// <summary>
        /// Vincent spans three values here, 115, 117 and 121 (St_Clair, Shelby, Talladega_), using
        /// one, two and three underscore-free suffix steps: Vincent, Vincent_, Vincent__.
        /// </summary>
        [Description("Vincent")]
        Vincent__ = 121,

        [Description("Vredenburgh")]
        Vredenburgh = 099,

        [Description("Wadley")]
        Wadley = 111,

        [Description("Waldo")]
        Waldo = 121,

        [Description("Walnut Grove")]
        Walnut_Grove = 055,

        [Description("Waterloo")]
        Waterloo = 077,

        [Description("Waverly")]
        Waverly = 017,

        [Description("Waverly")]
        Waverly_ = 081,

        [Description("Webb")]
        Webb = 069,

        [Description("Wedowee")]
        Wedowee = 111,

        [Description("West Blocton")]
        West_Blocton = 007,

        [Description("West Jefferson")]
        West_Jefferson = 073,

        [Description("West Point")]
        West_Point = 043,

        [Description("Westover")]
        Westover = 117,

        [Description("White Hall")]
        White_Hall = 085,

        [Description("Wilsonville")]
        Wilsonville = 117,

        [Description("Wilton")]
        Wilton = 117,

        [Description("Woodland")]
        Woodland = 111,

        [Description("Woodstock")]
        Woodstock = 007,

        [Description("Woodstock")]
        Woodstock_ = 125,

        [Description("Woodville")]
        Woodville = 071,

        /// <summary>
        /// Yellow_Bluff ends the second place run. Everything after it in declaration order is the
        /// state entry.
        /// </summary>
        [Description("Yellow Bluff")]
        Yellow_Bluff = 131,


        /// <summary>
        /// This is the only member with value 0. default(AlabamaCodes), a newly allocated enum
        /// field and (AlabamaCodes)0 all equal Alabama, so an unassigned value reads as this entry
        /// rather than as an undefined number. There is no trailing comma here, so a member added
        /// after it needs one first.
        /// </summary>
        [Description("Alabama")]
        Alabama = 0

    }
}
