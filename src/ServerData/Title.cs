/*
 * Maps a rank point total to a rank key and an image name through two parallel tables of
 * thresholds. Each row pairs a name with the minimum points for it, in rising order. The lookups
 * scan from the highest row down and return the first row whose threshold the points reach. The
 * tables start with built-in values, and SetupTitles replaces both from a server array. Both
 * tables keep the same length and thresholds, so an index found in one names the same rank in the
 * other. All state is static and shared by every caller.
 */
using System;
using Sfs2X.Entities.Data;
using UnityEngine;

public static class Title
{
    /// <summary>
    /// One table row: a name and the lowest rank point total that earns it.
    /// </summary>
    public class Titles
    {
        public string name;
        public int rankpoints;
    }

    /// <summary>
    /// Keys RANK_1 to RANK_73; the first row leaves rankpoints at 0, so any total of 0 or more
    /// matches at least that row.
    /// </summary>
    public static Titles[] titles = new Titles[]{
        new Titles() { name = "RANK_1" },
        new Titles() { name = "RANK_2", rankpoints = 200 },
        new Titles() { name = "RANK_3", rankpoints = 300 },
        new Titles() { name = "RANK_4", rankpoints = 500 },
        new Titles() { name = "RANK_5", rankpoints = 650 },
        new Titles() { name = "RANK_6", rankpoints = 900 },
        new Titles() { name = "RANK_7", rankpoints = 1100 },
        new Titles() { name = "RANK_8", rankpoints = 1400 },
        new Titles() { name = "RANK_9", rankpoints = 1550 },
        new Titles() { name = "RANK_10", rankpoints = 1800 },
        new Titles() { name = "RANK_11", rankpoints = 2200 },
        new Titles() { name = "RANK_12", rankpoints = 2450 },
        new Titles() { name = "RANK_13", rankpoints = 2850 },
        new Titles() { name = "RANK_14", rankpoints = 3500 },
        new Titles() { name = "RANK_15", rankpoints = 3900 },
        new Titles() { name = "RANK_16", rankpoints = 4500 },
        new Titles() { name = "RANK_17", rankpoints = 5500 },
        new Titles() { name = "RANK_18", rankpoints = 6200 },
        new Titles() { name = "RANK_19", rankpoints = 7250 },
        new Titles() { name = "RANK_20", rankpoints = 9000 },
        new Titles() { name = "RANK_21", rankpoints = 10100 },
        new Titles() { name = "RANK_22", rankpoints = 11750 },
        new Titles() { name = "RANK_23", rankpoints = 14500 },
        new Titles() { name = "RANK_24", rankpoints = 16500 },
        new Titles() { name = "RANK_25", rankpoints = 19000 },
        new Titles() { name = "RANK_26", rankpoints = 23500 },
        new Titles() { name = "RANK_27", rankpoints = 26500 },
        new Titles() { name = "RANK_28", rankpoints = 31000 },
        new Titles() { name = "RANK_29", rankpoints = 38000 },
        new Titles() { name = "RANK_30", rankpoints = 43000 },
        new Titles() { name = "RANK_31", rankpoints = 50000 },
        new Titles() { name = "RANK_32", rankpoints = 62000 },
        new Titles() { name = "RANK_33", rankpoints = 74500 },
        new Titles() { name = "RANK_34", rankpoints = 86000 },
        new Titles() { name = "RANK_35", rankpoints = 100000 },
        new Titles() { name = "RANK_36", rankpoints = 112000 },
        new Titles() { name = "RANK_37", rankpoints = 130000 },
        new Titles() { name = "RANK_38", rankpoints = 160000 },
        new Titles() { name = "RANK_39", rankpoints = 180000 },
        new Titles() { name = "RANK_40", rankpoints = 210000 },
        new Titles() { name = "RANK_41", rankpoints = 260000 },
        new Titles() { name = "RANK_42", rankpoints = 290000 },
        new Titles() { name = "RANK_43", rankpoints = 340000 },
        new Titles() { name = "RANK_44", rankpoints = 420000 },
        new Titles() { name = "RANK_45", rankpoints = 470000 },
        new Titles() { name = "RANK_46", rankpoints = 550000 },
        new Titles() { name = "RANK_47", rankpoints = 670000 },
        new Titles() { name = "RANK_48", rankpoints = 755000 },
        new Titles() { name = "RANK_49", rankpoints = 880000 },
        new Titles() { name = "RANK_50", rankpoints = 1070000 },
        new Titles() { name = "RANK_51", rankpoints = 1205000 },
        new Titles() { name = "RANK_52", rankpoints = 1405000 },
        new Titles() { name = "RANK_53", rankpoints = 1750000 },
        new Titles() { name = "RANK_54", rankpoints = 1965000 },
        new Titles() { name = "RANK_55", rankpoints = 2285000 },
        new Titles() { name = "RANK_56", rankpoints = 2800000 },
        new Titles() { name = "RANK_57", rankpoints = 3150000 },
        new Titles() { name = "RANK_58", rankpoints = 3700000 },
        new Titles() { name = "RANK_59", rankpoints = 4550000 },
        new Titles() { name = "RANK_60", rankpoints = 5100000 },
        new Titles() { name = "RANK_61", rankpoints = 6000000 },
        new Titles() { name = "RANK_62", rankpoints = 7350000 },
        new Titles() { name = "RANK_63", rankpoints = 9000000 },
        new Titles() { name = "RANK_64", rankpoints = 11900000 },
        new Titles() { name = "RANK_65", rankpoints = 14500000 },
        new Titles() { name = "RANK_66", rankpoints = 16000000 },
        new Titles() { name = "RANK_67", rankpoints = 20000000 },
        new Titles() { name = "RANK_68", rankpoints = 25000000 },
        new Titles() { name = "RANK_69", rankpoints = 31000000 },
        new Titles() { name = "RANK_70", rankpoints = 38000000 },
        new Titles() { name = "RANK_71", rankpoints = 46000000 },
        new Titles() { name = "RANK_72", rankpoints = 55000000 },
        new Titles() { name = "RANK_73", rankpoints = 65000000 }
    };

    /// <summary>
    /// Image names with the same 73 thresholds as titles, row for row, so both tables agree on an
    /// index.
    /// </summary>
    public static Titles[] images = new Titles[]{
        new Titles() { name = "recruit" },
        new Titles() { name = "apprentice", rankpoints = 200 },
        new Titles() { name = "apprentice2", rankpoints = 300 },
        new Titles() { name = "cadet", rankpoints = 500 },
        new Titles() { name = "cadet2", rankpoints = 650 },
        new Titles() { name = "trainee", rankpoints = 900 },
        new Titles() { name = "trainee2", rankpoints = 1100 },
        new Titles() { name = "probationer", rankpoints = 1400 },
        new Titles() { name = "probationer2", rankpoints = 1550 },
        new Titles() { name = "probationer3", rankpoints = 1800 },
        new Titles() { name = "private", rankpoints = 2200 },
        new Titles() { name = "private2", rankpoints = 2450 },
        new Titles() { name = "private3", rankpoints = 2850 },
        new Titles() { name = "corporal", rankpoints = 3500 },
        new Titles() { name = "corporal2", rankpoints = 3900 },
        new Titles() { name = "corporal3", rankpoints = 4500 },
        new Titles() { name = "sergeant", rankpoints = 5500 },
        new Titles() { name = "sergeant2", rankpoints = 6200 },
        new Titles() { name = "sergeant3", rankpoints = 7250 },
        new Titles() { name = "gunnerySergeant", rankpoints = 9000 },
        new Titles() { name = "gunnerySergeant2", rankpoints = 10100 },
        new Titles() { name = "gunnerySergeant3", rankpoints = 11750 },
        new Titles() { name = "skirmisher", rankpoints = 14500 },
        new Titles() { name = "skirmisher2", rankpoints = 16500 },
        new Titles() { name = "skirmisher3", rankpoints = 19000 },
        new Titles() { name = "proMarksman", rankpoints = 23500 },
        new Titles() { name = "proMarksman2", rankpoints = 26500 },
        new Titles() { name = "proMarksman3", rankpoints = 31000 },
        new Titles() { name = "marksman", rankpoints = 38000 },
        new Titles() { name = "marksman2", rankpoints = 43000 },
        new Titles() { name = "marksman3", rankpoints = 50000 },
        new Titles() { name = "designatedMarksman", rankpoints = 62000 },
        new Titles() { name = "designatedMarksman2", rankpoints = 74500 },
        new Titles() { name = "designatedMarksman3", rankpoints = 86000 },
        new Titles() { name = "sharpshooter", rankpoints = 100000 },
        new Titles() { name = "sharpshooter2", rankpoints = 112000 },
        new Titles() { name = "sharpshooter3", rankpoints = 130000 },
        new Titles() { name = "expert", rankpoints = 160000 },
        new Titles() { name = "expert2", rankpoints = 180000 },
        new Titles() { name = "expert3", rankpoints = 210000 },
        new Titles() { name = "distinguishedExpert", rankpoints = 260000 },
        new Titles() { name = "distinguishedExpert2", rankpoints = 290000 },
        new Titles() { name = "distinguishedExpert3", rankpoints = 340000 },
        new Titles() { name = "scoutExpert", rankpoints = 420000 },
        new Titles() { name = "scoutExpert2", rankpoints = 470000 },
        new Titles() { name = "scoutExpert3", rankpoints = 550000 },
        new Titles() { name = "eliteExpert", rankpoints = 670000 },
        new Titles() { name = "eliteExpert2", rankpoints = 755000 },
        new Titles() { name = "eliteExpert3", rankpoints = 880000 },
        new Titles() { name = "sniper", rankpoints = 1070000 },
        new Titles() { name = "sniper2", rankpoints = 1205000 },
        new Titles() { name = "sniper3", rankpoints = 1405000 },
        new Titles() { name = "distinguishedSniper", rankpoints = 1750000 },
        new Titles() { name = "distinguishedSniper2", rankpoints = 1965000 },
        new Titles() { name = "distinguishedSniper3", rankpoints = 2285000 },
        new Titles() { name = "sniperExpert", rankpoints = 2800000 },
        new Titles() { name = "sniperExpert2", rankpoints = 3150000 },
        new Titles() { name = "sniperExpert3", rankpoints = 3700000 },
        new Titles() { name = "eliteSniper", rankpoints = 4550000 },
        new Titles() { name = "eliteSniper2", rankpoints = 5100000 },
        new Titles() { name = "eliteSniper3", rankpoints = 6000000 },
        new Titles() { name = "ghostSniper", rankpoints = 7350000 },
        new Titles() { name = "ghostSniper2", rankpoints = 9000000 },
        new Titles() { name = "ghostSniper3", rankpoints = 11900000 },
        new Titles() { name = "eliteGhost", rankpoints = 14500000 },
        new Titles() { name = "eliteGhost2", rankpoints = 16000000 },
        new Titles() { name = "eliteGhost3", rankpoints = 20000000 },
        new Titles() { name = "deathAngel", rankpoints = 25000000 },
        new Titles() { name = "deathAngel2", rankpoints = 31000000 },
        new Titles() { name = "deathAngel3", rankpoints = 38000000 },
        new Titles() { name = "phantom", rankpoints = 46000000 },
        new Titles() { name = "phantom2", rankpoints = 55000000 },
        new Titles() { name = "phantom3", rankpoints = 65000000 }
    };

    /// <summary>
    /// Scans from the last row down and returns the first name whose threshold the total reaches,
    /// which with rising thresholds is the highest one earned. Example: 1000 skips every row above
    /// 900 and returns RANK_6; 900 exactly also gives RANK_6, and 899 gives RANK_5.
    /// </summary>
    public static string GetName(int rankpoints)
    {
        int count = titles.Length;
        for (int i = count - 1; i >= 0; i--)
        {
            if (rankpoints >= titles[i].rankpoints)
            {
                return titles[i].name;
            }
        }
        // Reached only when the total is below the first threshold, such as a negative total with
        // the built-in tables, or when the table is empty.
        return string.Empty;
    }

    /// <summary>
    /// Same downward scan over images, so 1000 gives trainee.
    /// </summary>
    public static string GetImageName(int rankpoints)
    {
        int count = images.Length;
        for (int i = count - 1; i >= 0; i--)
        {
            if (rankpoints >= images[i].rankpoints)
            {
                return images[i].name;
            }
        }
        // Negative totals or an empty table fall back to the fixed name recruit, even when
        // SetupTitles has renamed the first row.
        return "recruit";
    }

    /// <summary>
    /// Looks up by row index instead of points: 0 gives the first row, the last valid index is
    /// Length - 1, and anything outside that range gives recruit.
    /// </summary>
    public static string GetImageNameRank(int rank)
    {
        int count = images.Length;
        if (rank >= 0 && rank <= count - 1)
        {
            return images[rank].name;
        }
        return "recruit";
    }

    /// <summary>
    /// Returns the row index rather than the name, for example 5 for a total of 1000; that index
    /// reads the matching row in either table.
    /// </summary>
    public static int GetImageIndex(int value)
    {
        int count = images.Length;
        for (int i = count - 1; i >= 0; i--)
        {
            if (value >= images[i].rankpoints)
            {
                return i;
            }
        }
        // When no row matches, the result is the last index, 72 with the built-in tables, not the
        // first; with an empty table it is -1.
        return images.Length - 1;
    }

    /// <summary>
    /// Exact, case-sensitive match on image names. The downward scan means a name listed twice
    /// returns its higher index, and an unknown name returns -1.
    /// </summary>
    public static int GetImageIndexViaName(string name)
    {
        int count = images.Length;
        for (int i = count - 1; i >= 0; i--)
        {
            if (images[i].name == name)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Replaces both tables from a server array, one object per row with title and rankpoints keys,
    /// in the order given. The lookups above rely on that order rising in rankpoints, because they
    /// stop at the first match from the top.
    /// </summary>
    public static void SetupTitles(ISFSArray ttls)
    {
        // An empty array leaves both tables empty. GetName then returns an empty string and
        // GetImageIndex returns -1.
        int size = ttls.Size();

        // Both arrays take the server's length, so extra rows are dropped or new slots added.
        // Every row is overwritten below, so nothing from the built-in tables survives.
        Array.Resize<Titles>(ref titles, size);
        Array.Resize<Titles>(ref images, size);
        for (int i = 0; i < size; i++)
        {
            images[i] = new Titles();
            images[i].name = ttls.GetSFSObject(i).GetUtfString("title");
            images[i].rankpoints = ttls.GetSFSObject(i).GetInt("rankpoints");

            titles[i] = new Titles();
            // Title keys are rebuilt from position, so row 0 becomes RANK_1, while the image name
            // is the server's title string.
            titles[i].name = "RANK_" + (i + 1);
            // The same threshold goes into both rows, which keeps the two tables aligned.
            titles[i].rankpoints = ttls.GetSFSObject(i).GetInt("rankpoints");
        }
    }
}
