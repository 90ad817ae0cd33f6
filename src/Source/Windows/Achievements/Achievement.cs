/*
 * Holds achievement stages read from an Sfs2X ISFSObject or a compact JSON node, and groups one
 * achievement's stages with the player's progress to pick the current stage and its icon name.
 */
using Sfs2X.Entities.Data;
using SimpleJSON;

public class Achievement
{
    public int id;
    public int stage;
    public int amount;
    public string name;
    public string name_gc;
    public string reward_type;
    public int reward_value;
    public int sort_pos;

    public Achievement(ISFSObject o)
    {
        id = o.GetInt("id");
        stage = o.GetInt("stage");
        amount = o.GetInt("amount");
        name = o.GetUtfString("name");
        name_gc = o.GetUtfString("name_gc");
        reward_type = o.GetUtfString("reward_type");
        reward_value = o.GetInt("reward_value");
        sort_pos = o.GetInt("sort_pos");
    }

    public Achievement(JSONNode o)
    {
        id = o["i"].AsInt;
        stage = o["s"].AsInt;
        amount = o["a"].AsInt;
        // JSON names are built from id and stage; id 5, stage 2 gives ACHIEVEMENT_5_2.
        name = "ACHIEVEMENT_" + id + "_" + stage;
        name_gc = o["g"];
        reward_type = o["r"];
        reward_value = o["v"].AsInt;
        sort_pos = o["p"].AsInt;

        // One-letter reward codes become full words; any other code stays as read.
        switch (reward_type)
        {
            case "E":
                reward_type = "EXPERIENCE";
                break;
            case "D":
                reward_type = "DOLLARS";
                break;
            case "C":
                reward_type = "CRYSTALS";
                break;
            case "R":
                reward_type = "RANKPOINTS";
                break;
        }
    }
}

public class AchievementStages
{
    public int current_stage = 0;
    public int rewarded_stage = 0;

    public Achievement[] achievements;
    public int progress;
    public int sort_pos;
    public int base_sort_pos;

    public Achievement this[int index]{
        get{
            return achievements[index];
        }
    }

    public Achievement Current
    {
        get
        {
            // current_stage counts from 1, so stage 1 is element 0; the default 0 would index -1.
            return achievements[current_stage - 1];
        }
    }

    public string IconName
    {
        get
        {
            // While stage 1 is not yet reached, the generic ACHIEVEMENT_0 icon is shown.
            if (current_stage == 1 && progress < Current.amount) return "ACHIEVEMENT_0";
            var name = Current.name;
            // A trailing stage suffix is cut: an underscore then a final digit, or an underscore
            // two places from the end before a final digit; ACHIEVEMENT_5_2 and ACHIEVEMENT_5_12
            // both give ACHIEVEMENT_5.
            if (name[name.Length - 2] == '_' && char.IsDigit(name[name.Length - 1]))
                return name.Substring(0, name.Length - 2);
            if (name[name.Length - 3] == '_' && char.IsDigit(name[name.Length - 1]))
                return name.Substring(0, name.Length - 3);
            return name;
        }
    }
}
