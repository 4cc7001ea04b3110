/*
 * Turns item names or random draws into new item sprites for the level. GenerateItem maps a fixed
 * set of names to item constructors and falls back to a CCMiniGlas for a null, empty or
 * unrecognised name, while three of its names hand off to the random generators.
 * GenerateRandomItem picks one name from a caller's list and feeds it back through GenerateItem.
 * The good-item generator reads game and level state through LM.I, CCProtagonist, GameController
 * and several item classes, and swaps in an ItemEdelstein or a bad item when its first choice
 * would have no effect.
 */
using System;
using CocosSharp;
using System.Collections.Generic;

namespace FireFire
{
    public static class ItemGenerator
    {
        #region Methods

        /// <summary>
        /// Generates an item. Subclass of ItemBase or <see cref="CCMiniGlas"/>. Bei leerem oder unbekanntem Namen wird CCMiniGlas generiert. 
        /// </summary>
        /// <param name="itemName">Item name.</param>
        public static CCPhysicsSprite GenerateItem(string itemName, params object[] initStuff)
        {
            // Null and "" skip the switch and reach the CCMiniGlas fallback at the end, as does
            // any name that no case matches.
            if (!string.IsNullOrEmpty(itemName))
            {
                switch (itemName)
                {
                    case "RandomActionItem":
                        {
                            return GenerateRandomActionItem();
                        }
                    case "RandomGoodItem":
                        {
                            return GenerateRandomGoodActionItem();
                        }
                    case "RandomBadItem":
                        {
                            return GenerateRandomBadActionItem();
                        }
                    case "ItemRecoUp": { return new ItemRecoUp(); }
                    case "ItemRecoDown": { return new ItemRecoDown(); }
                    case "ItemSpeedUp": { return new ItemSpeedUp(); }
                    case "ItemSpeedDown": { return new ItemSpeedDown(); }
                    case "ItemNewWindow": { return new ItemNewWindow(); }
                    case "ItemBrokenWindow": { return new ItemBrokenWindow(); }
                    case "ItemRecoUpStrong": { return new ItemRecoUpStrong(); }
                    case "ItemExplodedWindow": { return new ItemExplodedWindow(); }
                    case "ItemSuperExplodedWindow": { return new ItemSuperExplodedWindow(); }
                    case "ItemOpenCloseWindow": { return new ItemOpenCloseWindow(); }
                    case "ItemKeineFunken": { return new ItemKeineFunken(); }
                    case "ItemMehrFunken": { return new ItemMehrFunken(); }
                    case "ItemFunkenFeuerwerk": { return new ItemFunkenFeuerwerk(); }
                    case "ItemFireDeleter": { return new ItemFireDeleter(); }
                    case "ItemLongRampe": { return new ItemLongRampe(); }
                    case "ItemShortRampe": { return new ItemShortRampe(); }
                    case "ItemExtremeShortRampe": { return new ItemExtremeShortRampe(); }
                    case "ItemNewLive": { return new ItemNewLive(); }
                    case "ItemProtagonist": { return new ItemProtagonist(); }
                    case "ItemEisenRampe": { return new ItemEisenRampe(); }
                    case "ItemReaktivRampe": { return new ItemReaktivRampe(); }
                    case "ItemRainCloud": { return new ItemRainCloud(); }
                    // Only Herd and Tv receive initStuff; every other case ignores it. When the
                    // caller passes no extra arguments, the params array is empty rather than
                    // null.
                    case "Herd": { return new ItemHerd(initStuff); }
                    case "WaschMaschine": { return new ItemWaschMaschine(); }
                    case "Guitar": { return new ItemGuitar(); }
                    case "BasketBall": { return new ItemBasketBall(); }
                    case "Tv": { return new ItemTv(initStuff); }
                    case "MoneyBag": { return new ItemMoneyBag(10); }
                    case "Coin": { return new ItemCoin(); }
                    case "Edelstein": { return ItemEdelstein.GetEdelStein(EdelsteinTyp.Random);}
                }
            }
            return new CCMiniGlas();
        }

        /// <summary>
        /// Generates an random Item from CCItemBase from given list.
        /// </summary>
        public static CCPhysicsSprite GenerateRandomItem(string[] auswahl)
        {
            // A null or empty list does not fall back to CCMiniGlas as GenerateItem does; it
            // returns a random bad action item instead.
            if (auswahl == null || auswahl.Length == 0)
            {
                return GenerateRandomBadActionItem();
            }
            if (auswahl.Length == 1)
            {
                return GenerateItem(auswahl[0]);
            }
            // The bounds passed are the first and last valid index. initStuff is not forwarded, so
            // names such as Herd or Tv are built with an empty argument array.
            int idx = CCRandom.GetRandomInt(0, auswahl.Length - 1);
            return GenerateItem(auswahl[idx]);
        }

        /// <summary>
        /// Randoms the action item.
        /// </summary>
        public static ItemBase GenerateRandomActionItem()
        {
            // A draw of 0 gives a good item, 1 gives a bad item, and any other value gives a
            // random gem.
            int idx = CCRandom.GetRandomInt(0, 2);
            switch (idx)
            {
                case 0: return GenerateRandomGoodActionItem();
                case 1: return GenerateRandomBadActionItem();
                default: return ItemEdelstein.GetEdelStein(EdelsteinTyp.Random);
            }
        }

        /// <summary>
        /// Randoms the good action item.
        /// </summary>
        public static ItemBase GenerateRandomGoodActionItem(bool rekursion=false)
        {
            // Each case checks whether its preferred item would matter in the current state and
            // otherwise substitutes something else, so the result depends on game state as well as
            // on the draw; several branches return a bad item when GameController.IsFullVersion is
            // false.
            int idx = CCRandom.GetRandomInt(0, 9);
            switch (idx)
            {
                case 0:
                    // This is an exact float comparison: only a LastRestitution of exactly 0.8f
                    // yields a gem, and any other value yields ItemRecoDown.
                    if (CCProtagonist.LastRestitution != 0.8f)
                        return new ItemRecoDown();
                    else
                        return ItemEdelstein.GetEdelStein(EdelsteinTyp.Random);
                case 1:
                    if (CCProtagonist.LastGravityScale != CCProtagonist.MaxGravityScale)
                        return new ItemSpeedUp();
                    else
                        return ItemEdelstein.GetEdelStein(EdelsteinTyp.Violet);
                case 2:
                    if (ItemNewWindow.ExistsBrokenWindows)
                        return new ItemNewWindow();
                    else
                        return ItemEdelstein.GetEdelStein(EdelsteinTyp.Green);
                case 3:
                    if (GameController.IsFullVersion)
                    {
                        // Only the first Wohnung is read, so Wohnungen must hold at least one
                        // entry; its GeneratesDeadFunken flag chooses between ItemKeineFunken and
                        // ItemMehrFunken.
                        if (!LM.I.Level.Wohnungen[0].GeneratesDeadFunken)
                            return new ItemKeineFunken();
                        else
                            return new ItemMehrFunken();
                    }
                    else
                        return GenerateRandomBadActionItem();
                case 4:
                    if (ItemFireDeleter.GetBurningWohnungen().Count > 0)
                        return new ItemFireDeleter();
                    else
                        return ItemEdelstein.GetEdelStein(EdelsteinTyp.Violet);
                case 5:
                    // A missing Rampe counts as not full size, so a level without one gets
                    // ItemLongRampe.
                    if (LM.I.Level.Rampe != null && LM.I.Level.Rampe.IsFullSize())
                        return GenerateRandomBadActionItem();
                    else
                        return new ItemLongRampe();
                case 6:
                    if (!GameController.IsFullVersion)
                        return ItemEdelstein.GetEdelStein(EdelsteinTyp.Yellow);
                    // Recursion goes one level deep at most. The outer call redraws with rekursion
                    // true, and that inner call returns ItemNewLive directly only if it lands on
                    // case 6 again. A new life therefore needs case 6 on both draws while fewer
                    // than three lives remain.
                    if (GameController.IsFullVersion && LM.I.LiveCount < 3)
                        return rekursion?new ItemNewLive():GenerateRandomGoodActionItem(true);
                    else
                        return ItemEdelstein.GetEdelStein(EdelsteinTyp.Violet);
                case 7:
                    if (GameController.IsFullVersion)
                    {
                        // The checks run in order: fewer than five floors gives ItemSpeedUp before
                        // the protagonist count is looked at. For example, four floors and one
                        // protagonist still yields ItemSpeedUp.
                        if (LM.I.Level.EtagenAnzahl < 5)
                            return new ItemSpeedUp();
                        if (LM.I.Level.Protagonisten.Count < 3)
                            return new ItemProtagonist();
                        return ItemEdelstein.GetEdelStein(EdelsteinTyp.Violet);
                    }
                    else
                        return GenerateRandomBadActionItem();
                case 8:
                    if (GameController.IsFullVersion)
                    {
                        // ItemReaktivRampe needs more than two levels and an existing Rampe that
                        // is not already in Reaktiv mode. If any of these fails, including a null
                        // Rampe, the result is ItemEisenRampe.
                        if (LM.I.LevelCount > 2 && LM.I.Level.Rampe != null && LM.I.Level.Rampe.Mode != RampeMode.Reaktiv)
                            return new ItemReaktivRampe();
                        else
                            return new ItemEisenRampe();
                    }
                    else
                        return GenerateRandomBadActionItem();
                case 9:
                    // Rain takes priority and returns ItemRecoDown. Otherwise a level with more
                    // than three floors gets ItemRainCloud once BurningPercent reaches 0.48 (0.5
                    // qualifies, while 0.4 gives ItemLongRampe), and smaller levels get
                    // ItemOpenCloseWindow.
                    if (LM.I.Level.IsRaining)
                        return new ItemRecoDown();
                    if (LM.I.Level.EtagenAnzahl > 3)
                    {
                        if (LM.I.Level.BurningPercent() >= 0.48f)
                            return new ItemRainCloud();
                        else
                            return new ItemLongRampe();
                    }
                    else
                        return new ItemOpenCloseWindow();
                default:
                    return ItemEdelstein.GetEdelStein(EdelsteinTyp.Random);
            }

        }

        /// <summary>
        /// Randoms the bad action item.
        /// </summary>
        public static ItemBase GenerateRandomBadActionItem()
        {
            // Unlike the good generator, this ignores game state; case 11 and default both return
            // ItemEisenRampe.
            int idx = CCRandom.GetRandomInt(0, 11);
            switch (idx)
            {
                case 0:
                    return new ItemRecoUp();

                case 1:
                    return new ItemSpeedDown();

                case 2:
                    return new ItemBrokenWindow();

                case 3:
                    return new ItemRecoUpStrong();

                case 4:
                    return new ItemExplodedWindow();

                case 5:
                    return new ItemSuperExplodedWindow();

                case 6:
                    return new ItemOpenCloseWindow();

                case 7:
                    return new ItemMehrFunken();

                case 8:
                    return new ItemFunkenFeuerwerk();

                case 9:
                    return new ItemShortRampe();
                case 10:
                    return new ItemExtremeShortRampe();
                case 11:
                    return new ItemEisenRampe();
                default:
                    return new ItemEisenRampe();
            }
        }

        /// <summary>
        /// A count of zero gives an empty list, and a negative count makes the List constructor
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        public static List<ItemCoin> GenerateCoins(int count = 1)
        {
            List<ItemCoin> ret = new List<ItemCoin>(count);
            for (int i = 0; i < count; i++)
            {
                ret.Add(new ItemCoin());
            }
            return ret;
        }
        #endregion
    }
}
