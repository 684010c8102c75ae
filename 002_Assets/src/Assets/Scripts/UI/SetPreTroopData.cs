/*
 * Holds one troop entry sent when the wall is submitted: soldier type, count, zero-based position
 * and the heroes in the troop, with the hero list pre-sized for four.
 */
using UnityEngine;
using System.Collections.Generic;
using GOLib;
using SimpleJson;

/// <summary>
/// 城墙提交时用到的数据类
/// </summary>
public class SetPreTroopData
{
    public int sid;                                         //兵种ID
    public int num;                                         //数量
    public int pos;                                         //位置，从零开始
    public List<Hero> heros = new List<Hero>(4);            //部队里的英雄
}
