/*
 * Holds the settings for one stage: a title, an enabled flag, an id, starting and maximum HP, a
 * heal rate, and five change amounts. It also maps ids to array positions. TrophyIDs and GaugeIDs
 * build their arrays from IdConstants on every call, and TrophyIndex and GaugeIndex look an id up
 * in those arrays.
 */
using OPS.Obfuscator.Attribute;

[NotObfuscatedCauseAttribute("Namespace: Obfuscator Free is used.")]
public class StageSettings
{
    public string Title;
    public bool IsEnabled;
    public int Id;
    public int StartHp;
    public int MaxHp;
    public float HealRate;
    public int KnockoutChange;
    public int KangekiChange;
    public int GekiChange;
    public int HitChange;
    public int MissChange;

    [NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public static int[] TrophyIDs()
    {
        // A new array is built on each call, so a caller can change it without affecting later
        // calls. The order here sets the indexes that TrophyIndex returns, so inserting or
        // reordering entries shifts them.
        return new[] {
            IdConstants.Id10, IdConstants.Id11, IdConstants.Id12, IdConstants.Id13,
            IdConstants.Id20, IdConstants.Id30, IdConstants.Id100, IdConstants.Id101,
            IdConstants.Id102, IdConstants.Id103, IdConstants.Id201, IdConstants.Id205,
            IdConstants.Id209, IdConstants.Id220, IdConstants.Id300, IdConstants.Id301,
            IdConstants.Id302, IdConstants.Id400
        };
    }

    [NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public static int[] GaugeIDs()
    {
        // GaugeIDs begins with Id0, so the id 0 sits at index 0 here, while in TrophyIDs index 0
        // holds 10.
        return new[] { IdConstants.Id0, IdConstants.Id100, IdConstants.Id101, IdConstants.Id102, IdConstants.Id103, IdConstants.Id201, IdConstants.Id205, IdConstants.Id209, IdConstants.Id220, IdConstants.Id300, IdConstants.Id301, IdConstants.Id302, IdConstants.Id400 };
    }

    [NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public static int TrophyIndex(int id)
    {
        var ids = TrophyIDs();
        // An id not in the list returns 0, the same as the first entry. For example,
        // TrophyIndex(10) and TrophyIndex(999) both give 0, while TrophyIndex(101) gives 7.
        if (System.Linq.Enumerable.Any(ids, ti => ti == id))
            return System.Array.IndexOf(ids, id);
        return 0;
    }

    [NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public static int GaugeIndex(int id)
    {
        var ids = GaugeIDs();
        // GaugeIndex(0) and GaugeIndex(5) both give 0, GaugeIndex(100) gives 1 and GaugeIndex(400)
        // gives 12.
        if (System.Linq.Enumerable.Any(ids, gi => gi == id))
            return System.Array.IndexOf(ids, id);
        return 0;
    }

    /// <summary>
    /// Each parameter fills the field of the same name; the defaults give StartHp and MaxHp 10000
    /// and HealRate 1.
    /// </summary>
    public StageSettings(string title = "Default", bool isEnabled = false,int id = 0,int startHp = 10000, int maxHp = 10000, float healRate = 1, int knockoutChange = 0,
        int kangekiChange = 0, int gekiChange = 0,int hitChange = 0, int missChange = 0)
    {
        // Values are stored as given. Nothing checks that StartHp is at most MaxHp or that
        // HealRate is positive.
        Title = title;
        IsEnabled = isEnabled;
        Id = id;
        StartHp = startHp;
        MaxHp = maxHp;
        HealRate = healRate;
        KnockoutChange = knockoutChange;
        KangekiChange = kangekiChange;
        GekiChange = gekiChange;
        HitChange = hitChange;
        MissChange = missChange;
    }

    /// <summary>
    /// The ids are static readonly fields, not const, so other code reads their values from this
    /// class at run time.
    /// </summary>
    [NotObfuscatedCauseAttribute("Namespace: Obfuscator Free is used.")]
    public class IdConstants
    {
        public static readonly int Id10 = 10;
        public static readonly int Id11 = 11;
        public static readonly int Id12 = 12;
        public static readonly int Id13 = 13;
        public static readonly int Id20 = 20;
        public static readonly int Id30 = 30;
        public static readonly int Id0 = 0;
        public static readonly int Id100 = 100;
        public static readonly int Id101 = 101;
        public static readonly int Id102 = 102;
        public static readonly int Id103 = 103;
        public static readonly int Id201 = 201;
        public static readonly int Id205 = 205;
        public static readonly int Id209 = 209;
        public static readonly int Id220 = 220;
        public static readonly int Id300 = 300;
        public static readonly int Id301 = 301;
        public static readonly int Id302 = 302;
        public static readonly int Id400 = 400;
    }
}
