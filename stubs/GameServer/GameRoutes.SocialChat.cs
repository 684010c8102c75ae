// Stand-in for the game's game server: mail (attachments, CDKey, PvP replay), world and private chat with the
// blacklist, head icon and ranking (the Social area). Mails and private chats are kept in each player's state,
// the world chat in this server's memory.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class GameRoutes
    {
        private const int ChatKeep = 50;   // WorldChatUI.CHAT_MAX_COUNT
        private readonly List<JsonObject> worldChats = new List<JsonObject>();
        private long lastChatTime;

        /// <summary>A chat time in ms, later than the one before (the client asks for chats after the last time it has).</summary>
        private long SocialChatTime()
        {
            lastChatTime = Math.Max(Now(), lastChatTime + 1);
            return lastChatTime;
        }

        #region game.mailHandler

        /// <summary>
        /// Sends a mail to a player (system, battle report with pkLog {fight reply, peerUid, myIcon, peerIcon, myNick, peerNick}, gift, family):
        /// kept in player.mails, the player told with the newMail push. The attachment is given when the mail is read.
        /// </summary>
        public static JsonObject SendMail(PlayerState player, int type, string title, string content, string from, JsonObject reward = null, JsonObject pkLog = null)
        {
            JsonArray mails = SocialList(player.Data, "mails");
            int mid = 1;
            foreach (JsonNode m in mails) mid = Math.Max(mid, (int)SocialNum(m["mid"]) + 1);
            var mail = new JsonObject
            {
                ["mid"] = mid, ["type"] = type, ["title"] = title, ["content"] = content, ["from"] = from,
                ["begin"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), ["read"] = false,
            };
            if (reward != null) mail["reward"] = reward.DeepClone();
            if (pkLog != null)
            {
                mail["pklogid"] = mid;
                mail["pklog"] = pkLog.DeepClone();
            }
            mails.Add(mail);
            if (player.Session != null) player.Session.Push(new JsonObject { ["event"] = "newMail", ["code"] = 200, ["mid"] = mid });
            return mail;
        }

        /// <summary>The battle report of an invasion fight (called by invadeFight before the losses are taken), mailed to the
        /// player with the fight as its log: {result, rounds}, the two sides, the invaded city's heros and armys as they began
        /// (peerHeros, peerArmys) and the player's armys that fought as they began, each with its heros (myArmys).
        /// The invaded cities are the server's own (invadeFind), so no one else gets it.</summary>
        private static void SocialBattleMail(PlayerState player, JsonObject target, JsonObject fight, List<WarUnit> mine)
        {
            var myArmys = new JsonArray();
            foreach (WarUnit u in mine)
            {
                JsonObject own = WarFind((JsonArray)player.Data["army"], "sid", u.Sid);
                var leaders = new JsonArray();
                foreach (JsonNode h in (JsonArray)player.Data["heros"])
                {
                    if (WarI(h["armyid"]) == u.Sid) leaders.Add(h.DeepClone());
                }
                myArmys.Add(new JsonObject
                {
                    ["sid"] = u.Sid, ["num"] = WarI(own["num"]), ["pos"] = u.Pos, ["trainLv"] = WarI(own["trainLv"]), ["elv"] = WarI(own["elv"]), ["heros"] = leaders,
                });
            }
            JsonObject peer = (JsonObject)target["player"];
            JsonArray heros = (JsonArray)target["heros"];
            long peerIcon = SocialNum(peer["headIcon"]);   // a city of the server's own shows its lord, the first hero (PreBattleUI)
            if (peerIcon == 0) peerIcon = heros.Count > 0 ? 2 * 10000 + SocialNum(heros[0]["heroid"]) : 1 * 10000 + 1001;
            var log = new JsonObject
            {
                ["result"] = fight["result"].DeepClone(), ["rounds"] = fight["rounds"].DeepClone(), ["peerUid"] = peer["peerUid"].DeepClone(),
                ["myIcon"] = (int)SocialNum(player.Player["headIcon"]), ["peerIcon"] = peerIcon,
                ["myNick"] = (string)player.Player["nick"], ["peerNick"] = (string)peer["nick"],
                ["peerHeros"] = heros.DeepClone(), ["peerArmys"] = target["armys"].DeepClone(), ["myArmys"] = myArmys,
            };
            string result = SocialNum(fight["result"]) == 1 ? ": victory." : ": defeat.";
            SendMail(player, 2, "Battle report", "You invaded " + (string)peer["nick"] + result, "System", null, log);
        }

        [Route("game.mailHandler.requestMailList")]
        private JsonObject RequestMailList(GameSession session, JsonObject body)
        {
            var mails = new JsonArray();
            foreach (JsonNode m in SocialList(session.Player.Data, "mails"))
            {
                JsonObject mail = (JsonObject)m.DeepClone();
                mail.Remove("pklog");
                mails.Add(mail);
            }
            JsonObject reply = Ok();
            reply["mails"] = mails;
            return reply;
        }

        /// <summary>Marks a mail read; its attachment is given the first time.</summary>
        [Route("game.mailHandler.readMail")]
        private JsonObject ReadMail(GameSession session, JsonObject body)
        {
            JsonObject mail = SocialFind(session.Player, "mails", "mid", Int(body, "mid"));
            if (mail == null) return Fail(500, "no such mail");
            if (SocialNum(mail["read"]) == 0 && mail["reward"] is JsonObject reward) SocialGive(session.Player, reward);
            mail["read"] = true;
            return Ok();
        }

        /// <summary>A CDKey of the shipped table (Activity/CDKeyDatas: Key and its reward), once a player: {reward}; any other
        /// key, or one already used, is refused silently (the mail page shows cdkey_invalid).</summary>
        [Route("game.mailHandler.cdkeyExchange")]
        private JsonObject CdkeyExchange(GameSession session, JsonObject body)
        {
            string key = (string)body["cdkey"];
            JsonArray used = SocialList(session.Player.Data, "cdkeys");
            foreach (JsonNode row in ServerTables.Rows("Activity/CDKeyDatas.unity3d", "CDKeyDatas"))
            {
                if ((string)row["Key"] != key) continue;
                foreach (JsonNode u in used)
                {
                    if ((string)u == key) return Fail(CodeSilent, "cdkey already used");
                }
                used.Add(key);
                return SocialGiveReply(session.Player, SocialRewardOf((JsonObject)row));
            }
            return Fail(CodeSilent, "invalid cdkey");
        }

        /// <summary>The fight kept with a battle-report mail, replayed as it was.</summary>
        [Route("game.mailHandler.pvpReplay")]
        private JsonObject PvpReplay(GameSession session, JsonObject body)
        {
            JsonObject mail = SocialFind(session.Player, "mails", "mid", Int(body, "mid"));
            if (mail == null || !(mail["pklog"] is JsonObject log) || SocialNum(mail["pklogid"]) != Int(body, "pklogid"))
                return Fail(500, "no such battle report");
            JsonObject reply = (JsonObject)log.DeepClone();
            reply["code"] = 200;
            return reply;
        }

        #endregion

        #region chat

        /// <summary>World chats after tChat: {chats:[{uid, nick, words, time, headIcon, vip}]}.</summary>
        [Route("game.playerHandler.chatData")]
        private JsonObject ChatData(GameSession session, JsonObject body)
        {
            long after = SocialNum(body["tChat"]);
            var chats = new JsonArray();
            foreach (JsonObject chat in worldChats)
            {
                if (SocialNum(chat["time"]) > after) chats.Add(chat.DeepClone());
            }
            JsonObject reply = Ok();
            reply["chats"] = chats;
            return reply;
        }

        /// <summary>Says something in the world chat; the players in game are told with chatPush: {time}.</summary>
        [Route("game.playerHandler.chatSend")]
        private JsonObject ChatSend(GameSession session, JsonObject body)
        {
            string words = ((string)body["words"] ?? string.Empty).Trim();
            if (words.Length == 0) return Fail(500, "empty words");
            JsonObject p = session.Player.Player;
            long time = SocialChatTime();
            worldChats.Add(new JsonObject
            {
                ["uid"] = session.Player.Uid, ["nick"] = (string)p["nick"], ["words"] = words, ["time"] = time,
                ["headIcon"] = (int)SocialNum(p["headIcon"]), ["vip"] = (int)SocialNum(p["vip"]),
            });
            if (worldChats.Count > ChatKeep) worldChats.RemoveAt(0);
            foreach (PlayerState other in server.Players.AllPlayers())
            {
                if (other != session.Player && other.Session != null) other.Session.Push(new JsonObject { ["event"] = "chatPush", ["code"] = 200 });
            }
            JsonObject reply = Ok();
            reply["time"] = time;
            return reply;
        }

        /// <summary>A private chat {send, recv, time}, kept by both players and pushed to the receiver (event), unless he blacklisted the sender.</summary>
        private JsonObject SocialPrivateChat(GameSession session, int recvUid, long senderKey, JsonObject data, string pushEvent)
        {
            PlayerState peer = server.Players.FindPlayer(recvUid);
            if (peer == null || !(data?["send"] is JsonObject)) return Fail(CodeNoPlayer, "no such player");
            long time = SocialChatTime();
            var chat = new JsonObject { ["send"] = data["send"].DeepClone(), ["recv"] = data["recv"]?.DeepClone(), ["time"] = time };
            ((JsonObject)chat["send"])["uid"] = session.Player.Uid;
            SocialList(session.Player.Data, "chatP2p").Add(chat);
            if (!SocialContains(SocialList(peer.Data, "chatBlacklist"), senderKey))
            {
                SocialList(peer.Data, "chatP2p").Add(chat.DeepClone());
                if (peer.Session != null)
                {
                    JsonObject push = (JsonObject)chat.DeepClone();
                    push["event"] = pushEvent;
                    push["code"] = 200;
                    peer.Session.Push(push);
                }
            }
            JsonObject reply = Ok();
            reply["time"] = time;
            return reply;
        }

        private const int CodeNoPlayer = 4001;   // NetworkManager.CODE_FA_NO_PLAYER_DATA

        [Route("game.cityHandler.chatP2pSend")]
        private JsonObject ChatP2pSend(GameSession session, JsonObject body)
        {
            return SocialPrivateChat(session, Int(body, "recvuid"), session.Player.Uid, body["data"] as JsonObject, "chatP2pRecv");
        }

        /// <summary>Overseas private chat: uids are platform*100000000+uid (CommonTools.MakeLongBlackListUid).</summary>
        [Route("game.chatHandler.chatP2pSend")]
        private JsonObject OverseaChatP2pSend(GameSession session, JsonObject body)
        {
            return SocialPrivateChat(session, (int)(SocialNum(body["recvuid"]) % 100000000), SocialNum(body["senduid"]), body["data"] as JsonObject, "overseaChatP2p");
        }

        /// <summary>Private chats after lasttime: {chats:[{send, recv, time}]}.</summary>
        [Route("game.cityHandler.chatP2pLog")]
        private JsonObject ChatP2pLog(GameSession session, JsonObject body)
        {
            long after = SocialNum(body["lasttime"]);
            var chats = new JsonArray();
            foreach (JsonNode chat in SocialList(session.Player.Data, "chatP2p"))
            {
                if (SocialNum(chat["time"]) > after) chats.Add(chat.DeepClone());
            }
            JsonObject reply = Ok();
            reply["chats"] = chats;
            return reply;
        }

        [Route("game.cityHandler.chatP2pRead")]
        private JsonObject ChatP2pRead(GameSession session, JsonObject body)
        {
            session.Player.Player["chatP2pReadTime"] = Now();
            return Ok();
        }

        [Route("game.cityHandler.chatP2pBlacklistAdd")]
        private JsonObject ChatP2pBlacklistAdd(GameSession session, JsonObject body)
        {
            long peer = SocialNum(body["peerid"]);
            if (peer == 0 || peer == session.Player.Uid) return Fail(500, "invalid player");
            JsonArray list = SocialList(session.Player.Data, "chatBlacklist");
            if (!SocialContains(list, peer)) list.Add(peer);
            return Ok();
        }

        [Route("game.cityHandler.chatP2pBlacklistData")]
        private JsonObject ChatP2pBlacklistData(GameSession session, JsonObject body)
        {
            JsonObject reply = Ok();
            reply["list"] = SocialList(session.Player.Data, "chatBlacklist").DeepClone();
            return reply;
        }

        #endregion

        #region profile and ranking

        /// <summary>A head icon is type*10000+id: a worker (1), or a hero (2) the player has.</summary>
        [Route("game.playerHandler.headIconUpdate")]
        private JsonObject HeadIconUpdate(GameSession session, JsonObject body)
        {
            int icon = Int(body, "headIcon");
            int type = icon / 10000, id = icon % 10000;
            if (!(type == 1 || (type == 2 && SocialHas(session.Player, "heros", "heroid", id)))) return Fail(500, "head icon not owned");
            session.Player.Player["headIcon"] = icon;
            return Ok();
        }

        /// <summary>A player's value in a ranking: 1 fighting (SocialPower), 2 building (sum of levels), 3 heroes (sum of levels).</summary>
        private static long SocialRankValue(PlayerState player, int rtype)
        {
            if (rtype == 1) return SocialPower(player);
            long value = 0;
            foreach (JsonNode row in (JsonArray)player.Data[rtype == 2 ? "building" : "heros"])
            {
                value += SocialNum(row[rtype == 2 ? "Level" : "herolv"]);
            }
            return value;
        }

        /// <summary>The fighting power the client computes and shows (Player.RenewTotalFightingPower: each army in a battle
        /// position, BaseSoldierStorage.RenewFightingPower): its soldiers (up to the city's limit) with their attack, defence and
        /// HP of the evolve and training level, attack and defence raised by its heroes' leadership (‰), and its heroes
        /// (HeroDatas rows hold no skills: no active skill unlocked, factor 0.01).</summary>
        private static long SocialPower(PlayerState player)
        {
            long power = 0;
            int limit = (int)Math.Round(WarI(WarCityLevel(WarI(player.Player["cityLevel"]))["SoldierLimit"]) * (1 + (float)WarD(WarVip(player)["ArmyMaxPercent"])));
            foreach (JsonNode a in (JsonArray)player.Data["army"])
            {
                int sid = WarI(a["sid"]), pop = Math.Min(WarI(a["num"]), limit), elv = WarI(a["elv"]);
                JsonObject row = WarSoldierRow(sid), train = ArmiesKit.TrainRow(sid, WarI(a["trainLv"]));
                if (WarI(a["pos"]) <= 0 || row == null || train == null) continue;
                string suffix = elv > 0 ? "_" + Math.Min(elv, 2) : string.Empty;
                long impact = 0, heroes = 0;
                foreach (JsonNode h in (JsonArray)player.Data["heros"])
                {
                    if (WarI(h["armyid"]) != sid) continue;
                    impact += HeroesKit.Stat(h, "Leadership");
                    float value = (float)WarD(HeroesKit.HeroData(WarI(h["heroid"]))?["Evaluation"]) * 10000f
                        + Math.Max(HeroesKit.Stat(h, "Force"), HeroesKit.Stat(h, "Wisdom")) * 1000 + Math.Max(WarI(h["star"]), 0) * 10000;
                    heroes += Convert.ToInt64(value * 0.01f);
                }
                long troops = pop * (WarI(row["Attack" + suffix]) + WarI(train["AttackPlus"]) + WarI(row["Defense" + suffix]) + WarI(train["DefensePlus"]));
                troops = Convert.ToInt64((impact / 1000f + 1) * troops) + pop * (WarI(row["HP" + suffix]) + WarI(train["HPPlus"]));
                long army = troops / 10 * 5 / 10 + heroes * 5 / 10;
                power += army <= 0 && pop > 0 ? 1 : army;
            }
            return power;
        }

        /// <summary>The players of this server in a ranking's order: the greater value first, then the earlier registered.</summary>
        private List<PlayerState> SocialRanked(int rtype)
        {
            List<PlayerState> players = server.Players.AllPlayers();
            players.Sort((a, b) => b == a ? 0 : SocialRankValue(b, rtype) != SocialRankValue(a, rtype) ? SocialRankValue(b, rtype).CompareTo(SocialRankValue(a, rtype)) : a.Uid.CompareTo(b.Uid));
            return players;
        }

        /// <summary>A player's place in each ranking, as a profile shows it (playerDetail): [{rtype, rnow, rval}].</summary>
        private JsonArray SocialRanks(PlayerState player)
        {
            var ranks = new JsonArray();
            for (int rtype = 1; rtype <= 3; rtype++)
            {
                ranks.Add(new JsonObject { ["rtype"] = rtype, ["rnow"] = SocialRanked(rtype).IndexOf(player) + 1, ["rval"] = SocialRankValue(player, rtype) });
            }
            return ranks;
        }

        /// <summary>The players of this server ranked: {rtype, list:[{rank, uid, nick, val}], self:{rank, val}}.</summary>
        [Route("game.playerHandler.rankData")]
        private JsonObject RankData(GameSession session, JsonObject body)
        {
            int rtype = Int(body, "rtype");
            if (rtype < 1 || rtype > 3) return Fail(500, "no such ranking");
            List<PlayerState> players = SocialRanked(rtype);
            var list = new JsonArray();
            JsonObject self = null;
            for (int i = 0; i < players.Count; i++)
            {
                var item = new JsonObject { ["rank"] = i + 1, ["uid"] = players[i].Uid, ["nick"] = (string)players[i].Player["nick"], ["val"] = SocialRankValue(players[i], rtype) };
                if (i < ChatKeep) list.Add(item);
                if (players[i] == session.Player) self = (JsonObject)item.DeepClone();
            }
            JsonObject reply = Ok();
            reply["rtype"] = rtype;
            reply["list"] = list;
            reply["self"] = self;
            return reply;
        }

        /// <summary>A family seen from the ranking or a player's profile: {team: family info} (the family routes' FamInfo).</summary>
        [Route("game.teamHandler.detail")]
        private JsonObject TeamDetail(GameSession session, JsonObject body)
        {
            FamilyState family;
            if (!Families.TryGetValue(Int(body, "teamid"), out family)) return Fail(4104, "no such family");
            JsonObject reply = Ok();
            reply["team"] = FamInfo(family);
            return reply;
        }

        #endregion
    }
}
