// Stand-in for the game's game server: the shops. Market (6 shelves of city goods, new every 3 hours, free once all
// are sold, or for 20 diamonds, VipDatas.ShopRefreshPlus paid refreshes a day), medal shop (the arena's, paid in
// medals), trader (TraderDatas, diamonds, 10 buys a day) and secret shop (SecretShopDatas, the same rules). Shelves: "shop"/"medalShop".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class GameRoutes
    {
        private const int WarShelves = 6, WarRefreshCost = 20, WarTraderBuyMax = 10, WarTraderPriceParam = 10;
        private const long WarShopInterval = 3 * 3600 * 1000L;

        #region market and medal shop

        /// <summary>New shelves: goods the city level has (ResourceDatas with a pickup weight, then props), priced in `currency`.</summary>
        private static JsonArray WarMakeShelves(PlayerState p, int currency, int gen)
        {
            int level = Math.Max(1, WarI(p.Player["cityLevel"]));
            var goods = new List<int[]>();
            foreach (JsonNode r in ServerTables.Rows("ResourceDatas.unity3d", "ResourceDatas"))
            {
                if (WarI(r["PickupWeight"]) > 0 && WarI(r["CityLevel"]) <= level && WarI(r["ID"]) != currency) goods.Add(new[] { 1, WarI(r["ID"]), WarI(r["Quality"]) });
            }
            foreach (JsonNode r in ServerTables.Rows("PropDatas.unity3d", "Propdatas"))
            {
                if (WarI(r["CityLevel"]) <= level) goods.Add(new[] { 6, WarI(r["ID"]), WarI(r["Quality"]) + 2 });
            }
            var shelves = new JsonArray();
            for (int pos = 1; pos <= WarShelves && goods.Count > 0; pos++)
            {
                int[] g = goods[(pos - 1 + (gen - 1) * WarShelves) % goods.Count];
                bool cut = (pos + gen) % 5 == 0;
                int num = g[0] == 6 ? 1 : 100 * level / g[2];
                int price = currency == 1000 ? 50 * g[2] * g[2] : (currency == 4001 ? 5 * g[2] : 10 * g[2]);
                shelves.Add(new JsonObject
                {
                    ["type"] = g[0], ["pos"] = pos, ["rid"] = g[1], ["num"] = num, ["currency"] = currency,
                    ["price"] = cut ? price / 2 : price, ["canBuy"] = true, ["isCut"] = cut,
                });
            }
            return shelves;
        }

        /// <summary>The market's state; shelves are renewed when 3 hours have passed since shopTime.</summary>
        private static JsonObject WarMarket(PlayerState p, string key, int currency)
        {
            JsonObject shop = WarObj(p.Data, key);
            if (shop["shelves"] == null || Now() - WarD(shop["shopTime"]) >= WarShopInterval) WarRenew(p, shop, currency);
            return shop;
        }

        private static void WarRenew(PlayerState p, JsonObject shop, int currency)
        {
            int gen = WarI(shop["gen"]) + 1;
            shop["gen"] = gen;
            shop["shopTime"] = Now();
            shop["shelves"] = WarMakeShelves(p, currency, gen);
        }

        /// <summary>Buys a shelf: it must be there, unsold and the same goods; pays its price and gives the goods.</summary>
        private static JsonObject WarShelfBuy(PlayerState p, JsonObject shop, JsonObject body)
        {
            JsonObject shelf = WarFind((JsonArray)shop["shelves"], "pos", Int(body, "pos"));
            if (shelf == null || WarI(shelf["rid"]) != Int(body, "rid") || !(bool)shelf["canBuy"]) return Fail(500, "sold out");
            int currency = WarI(shelf["currency"]);
            if (!WarChange(p, currency, -WarI(shelf["price"]))) return WarPayFail(currency);
            shelf["canBuy"] = false;
            JsonObject reply = Ok();
            reply["reward"] = SocialGiveItems(p, new List<int[]> { new[] { WarI(shelf["type"]), WarI(shelf["rid"]), WarI(shelf["num"]) } });
            return reply;
        }

        [Route("game.shopHandler.shopData")]
        private JsonObject WarShopData(GameSession session, JsonObject body)
        {
            JsonObject shop = WarMarket(session.Player, "shop", 1000);
            JsonObject reply = Ok();
            reply["shop"] = shop["shelves"].DeepClone();
            reply["shopTime"] = WarD(shop["shopTime"]);
            return reply;
        }

        [Route("game.shopHandler.shopBuy")]
        private JsonObject WarShopBuy(GameSession session, JsonObject body)
        {
            return WarShelfBuy(session.Player, WarMarket(session.Player, "shop", 1000), body);
        }

        [Route("game.shopHandler.shopRefresh")]
        private JsonObject WarShopRefresh(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            JsonObject shop = WarMarket(p, "shop", 1000);
            if (((JsonArray)shop["shelves"]).Any(s => (bool)s["canBuy"]))   // a shop sold out refreshes free
            {
                if (WarI(p.Daily["nShopRefresh"]) >= WarI(WarVip(p)["ShopRefreshPlus"])) return Fail(500, "no refresh count left");
                if (!WarChange(p, 4001, -WarRefreshCost)) return WarPayFail(4001);
                p.Daily["nShopRefresh"] = WarI(p.Daily["nShopRefresh"]) + 1;
            }
            WarRenew(p, shop, 1000);
            JsonObject reply = Ok();
            reply["shop"] = shop["shelves"].DeepClone();
            reply["diamond"] = WarI(p.Player["diamond"]);
            reply["nShopRefresh"] = WarI(p.Daily["nShopRefresh"]);
            return reply;
        }

        [Route("game.arenaHandler.shopData")]
        private JsonObject WarMedalShopData(GameSession session, JsonObject body)
        {
            JsonObject reply = Ok();
            reply["data"] = WarMarket(session.Player, "medalShop", 4005)["shelves"].DeepClone();
            return reply;
        }

        [Route("game.arenaHandler.shopBuy")]
        private JsonObject WarMedalShopBuy(GameSession session, JsonObject body)
        {
            return WarShelfBuy(session.Player, WarMarket(session.Player, "medalShop", 4005), body);
        }

        [Route("game.arenaHandler.shopRefresh")]
        private JsonObject WarMedalShopRefresh(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            if (!WarChange(p, 4001, -WarRefreshCost)) return WarPayFail(4001);
            JsonObject shop = WarMarket(p, "medalShop", 4005);
            WarRenew(p, shop, 4005);
            JsonObject reply = Ok();
            reply["data"] = shop["shelves"].DeepClone();
            reply["diamond"] = WarI(p.Player["diamond"]);
            return reply;
        }

        #endregion

        #region trader and secret shop

        /// <summary>Buys a TraderDatas/SecretShopDatas row: the city level reaches it, the day's buys are left, diamonds pay.</summary>
        private static JsonObject WarSpecialBuy(PlayerState p, JsonObject row, string buyKey)
        {
            if (row == null || WarI(row["Level"]) > WarI(p.Player["cityLevel"])) return Fail(500, "no such goods");
            if (WarI(p.Daily[buyKey]) >= WarTraderBuyMax) return Fail(500, "no buy count left");
            if (!WarChange(p, 4001, -WarI(row["price"]))) return WarPayFail(4001);
            p.Daily[buyKey] = WarI(p.Daily[buyKey]) + 1;
            JsonObject reply = Ok();
            reply["reward"] = SocialGiveItems(p, new List<int[]> { new[] { WarI(row["Type"]), WarI(row["Goods"]), WarI(row["num"]) } });
            reply["diamond"] = WarI(p.Player["diamond"]);
            reply[buyKey] = WarI(p.Daily[buyKey]);
            return reply;
        }

        /// <summary>Resets the day's buys for (resets + 1) × 10 diamonds.</summary>
        private static JsonObject WarSpecialReset(PlayerState p, string buyKey, string resetKey)
        {
            int cost = (WarI(p.Daily[resetKey]) + 1) * WarTraderPriceParam;
            if (!WarChange(p, 4001, -cost)) return WarPayFail(4001);
            p.Daily[resetKey] = WarI(p.Daily[resetKey]) + 1;
            p.Daily[buyKey] = 0;
            JsonObject reply = Ok();
            reply["diamond"] = WarI(p.Player["diamond"]);
            reply[resetKey] = WarI(p.Daily[resetKey]);
            reply[buyKey] = 0;
            return reply;
        }

        [Route("game.shopHandler.traderBuy")]
        private JsonObject WarTraderBuy(GameSession session, JsonObject body)
        {
            JsonObject row = ServerTables.Row("Shop/TraderDatas.unity3d", "TraderDatas", "ID", Int(body, "buyid"));
            return WarSpecialBuy(session.Player, row, "nTraderBuy");
        }

        [Route("game.shopHandler.traderReset")]
        private JsonObject WarTraderReset(GameSession session, JsonObject body)
        {
            return WarSpecialReset(session.Player, "nTraderBuy", "nTraderReset");
        }

        [Route("game.mysticShopHandler.buy")]
        private JsonObject WarMysticBuy(GameSession session, JsonObject body)
        {
            JsonObject row = ServerTables.Row("Shop/SecretShopDatas.unity3d", "SecretShopDatas", "ID", Int(body, "pid"));
            return WarSpecialBuy(session.Player, row, "nMysticBuy");
        }

        [Route("game.mysticShopHandler.reset")]
        private JsonObject WarMysticReset(GameSession session, JsonObject body)
        {
            return WarSpecialReset(session.Player, "nMysticBuy", "nMysticReset");
        }

        #endregion
    }
}
