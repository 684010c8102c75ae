/*
 * Carries one hero row whose skills sit in flat numbered fields, and Arrange turns those fields
 * into four skill groups. SkillList and LogicSkillList are filled together, so entry n of a group
 * in one matches entry n of the same group in the other. Arrange must run before either dictionary
 * is read. It fills them only while SkillList is empty, so repeated calls change nothing.
 */
namespace SLGSanGuo.DataClass
{
    using System.Collections.Generic;

    /// <summary>
    /// 武将数据类
    /// </summary>
    [System.Serializable]
    public class HeroData
    {
        #region 属性
        public int ID;                  // 武将ID
        public int Type;                // 武将类型
        public int Homeplace;           // 武将籍贯
        public int EncounterWeight;     // 武将出现权重
        public int Quality;             // 武将品质
        public int Leadership;          // 武将统帅
        public int Force;               // 武将武力
        public int Wisdom;              // 武将智力
        public int Skill1;              // 固有技能
        public int Skill2;              // 固有技能
        public int Skill3;              // 固有技能
        public int Skill_0_1;           // 技能1
        public int Skill_0_2;           // 技能1
        public int Skill_0_3;           // 技能1
        public int Skill_0_4;           // 技能1
        public int Skill_1_1;           // 技能2
        public int Skill_1_2;           // 技能2
        public int Skill_1_3;           // 技能2
        public int Skill_1_4;           // 技能2
        public int Skill_2_1;           // 技能3
        public int Skill_2_2;           // 技能3
        public int Skill_2_3;           // 技能3
        public int Skill_2_4;           // 技能3
        public int Skill_3_1;           // 技能4
        public int Skill_3_2;           // 技能4
        public int Skill_3_3;           // 技能4
        public string Image;                // 图片
        public int Nation;              // 所属国家
        public float Evaluation;        // 战斗推荐值
        #endregion

        /// <summary>
        /// Only the Skill_g_n fields are read here; Skill1 to Skill3 are not. A zero field is an
        /// empty slot and is skipped, but index still advances, so LogicSkillList records the slot
        /// position of each kept skill. For example, Skill_0_1 = 0, Skill_0_2 = 501, Skill_0_3 = 0
        /// and Skill_0_4 = 502 give SkillList[0] = [501, 502] and LogicSkillList[0] = [1, 3].
        /// </summary>
        public void Arrange()
        {
            // The four keys added below make this check false afterwards, which stops a second
            // call from throwing on duplicate keys.
            if (SkillList.Count == 0)
            {
                int index = 0;

                SkillList.Add(0, new List<int>(4));
                LogicSkillList.Add(0, new List<int>(4));

                if (Skill_0_1 != 0) { SkillList[0].Add(Skill_0_1); LogicSkillList[0].Add(index); } index++;
                if (Skill_0_2 != 0) { SkillList[0].Add(Skill_0_2); LogicSkillList[0].Add(index); } index++;
                if (Skill_0_3 != 0) { SkillList[0].Add(Skill_0_3); LogicSkillList[0].Add(index); } index++;
                if (Skill_0_4 != 0) { SkillList[0].Add(Skill_0_4); LogicSkillList[0].Add(index); } index++;

                // index restarts at 0 so that positions are counted within each group, not across
                // groups.
                index = 0;

                SkillList.Add(1, new List<int>(4));
                LogicSkillList.Add(1, new List<int>(4));

                if (Skill_1_1 != 0) { SkillList[1].Add(Skill_1_1); LogicSkillList[1].Add(index); } index++;
                if (Skill_1_2 != 0) { SkillList[1].Add(Skill_1_2); LogicSkillList[1].Add(index); } index++;
                if (Skill_1_3 != 0) { SkillList[1].Add(Skill_1_3); LogicSkillList[1].Add(index); } index++;
                if (Skill_1_4 != 0) { SkillList[1].Add(Skill_1_4); LogicSkillList[1].Add(index); } index++;

                index = 0;

                SkillList.Add(2, new List<int>(4));
                LogicSkillList.Add(2, new List<int>(4));

                if (Skill_2_1 != 0) { SkillList[2].Add(Skill_2_1); LogicSkillList[2].Add(index); } index++;
                if (Skill_2_2 != 0) { SkillList[2].Add(Skill_2_2); LogicSkillList[2].Add(index); } index++;
                if (Skill_2_3 != 0) { SkillList[2].Add(Skill_2_3); LogicSkillList[2].Add(index); } index++;
                // No increment follows this final slot because index is reset for the next group.
                if (Skill_2_4 != 0) { SkillList[2].Add(Skill_2_4); LogicSkillList[2].Add(index); }

                index = 0;

                // Group 3 has only three slots, so its lists hold at most three entries.
                SkillList.Add(3, new List<int>(4));
                LogicSkillList.Add(3, new List<int>(4));

                if (Skill_3_1 != 0) { SkillList[3].Add(Skill_3_1); LogicSkillList[3].Add(index); } index++;
                if (Skill_3_2 != 0) { SkillList[3].Add(Skill_3_2); LogicSkillList[3].Add(index); } index++;
                if (Skill_3_3 != 0) { SkillList[3].Add(Skill_3_3); LogicSkillList[3].Add(index); }
            }
        }

        /// <summary>
        /// 技能数据组成的列表
        /// </summary>
        public Dictionary<int, List<int>> SkillList = new Dictionary<int, List<int>>(4);
        /// <summary>
        /// Keyed like SkillList; each value lists the 0-based slot positions of the skills in the
        /// matching SkillList group.
        /// </summary>
        public Dictionary<int, List<int>> LogicSkillList = new Dictionary<int, List<int>>(4);
    }
}
