/*
 * Decides whether a meat type is shown on a special grill tile. GetRatio maps a meat type name to
 * one of three configured ratios. The CanDisplay overloads pair that ratio with a modifier kind,
 * taken from a product's special grill infos, from a product number, or passed in directly, and
 * return the matching display flag from the settings. GetFullKindForModifiers folds a list of
 * modifiers into one kind, and ParseSpecialGrillKind maps a product number to a single kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.ObreVex.Domain.Models;

namespace Brarovo.Front.Api.ObreVex.Domain.Helpers
{
    public static class MeatTypeHelper
    {
        /// <summary>
        /// Names are compared without case, in the order 10x1, 3x1, 4x1; if two settings hold the
        /// same name, the earlier ratio wins.
        /// </summary>
        public static MeatRatio GetRatio(MeatType meatType, SpecialGrillSettings specialGrill)
        {
            if (specialGrill == null)
            {
                return MeatRatio.None;
            }

            // Проверяем, является ли данная категория корректной, в зависимости от ratio
            if (string.Equals(meatType.Name, specialGrill.Meat10x1.MeatTypeName, StringComparison.OrdinalIgnoreCase))
            {
                return MeatRatio.TenToOne;
            }

            if (string.Equals(meatType.Name, specialGrill.Meat3x1.MeatTypeName, StringComparison.OrdinalIgnoreCase))
            {
                return MeatRatio.ThreeToOne;
            }

            if (string.Equals(meatType.Name, specialGrill.Meat4x1.MeatTypeName, StringComparison.OrdinalIgnoreCase))
            {
                return MeatRatio.FourToOne;
            }

            return MeatRatio.None;
        }

        // Проверяем, отображать ли тип на тайле не только по названию продукта, но и по его модификаторам
        public static bool CanDisplay(MeatRatio ratio, List<SpecialGrillInfo> specialGrillInfos, SpecialGrillSettings specialGrill)
        {
            // A null list means no modifiers, so the tile is not shown.
            if (specialGrillInfos == null) return false;
            // Two or more modifiers are folded into one kind; for example onion plus salt becomes
            // WithoutOnionAndSalt.
            var kind = GetFullKindForModifiers(specialGrillInfos);
            if (kind == SpecialGrillKind.None)
            {
                return false;
            }
            // Only the 10:1 ratio supports the onion and combined kinds; 3:1 and 4:1 react only to
            // WithoutSalt.
            switch (ratio)
            {
                case MeatRatio.TenToOne:
                    if (kind == SpecialGrillKind.WithoutSalt)
                    {
                        return specialGrill.Meat10x1.DisplayMeatWithoutSalt;
                    }
                    if (kind == SpecialGrillKind.WithoutOnion)
                    {
                        return specialGrill.Meat10x1.DisplayMeatWithoutOnion;
                    }
                    if (kind == SpecialGrillKind.WithoutOnionAndSalt)
                    {
                        // The combined kind is shown only when both the salt and onion flags are
                        // on for 10:1.
                        return specialGrill.Meat10x1.DisplayMeatWithoutSalt && specialGrill.Meat10x1.DisplayMeatWithoutOnion;
                    }
                    return false;
                case MeatRatio.ThreeToOne:
                    if (kind == SpecialGrillKind.WithoutSalt)
                    {
                        return specialGrill.Meat3x1.DisplayMeatWithoutSalt;
                    }
                    return false;
                case MeatRatio.FourToOne:
                    if (kind == SpecialGrillKind.WithoutSalt)
                    {
                        return specialGrill.Meat4x1.DisplayMeatWithoutSalt;
                    }
                    return false;
                default:
                    return false;
            }
        }

        // Проверяем, отображать ли тип на тайле не только по названию продукта, но и по его модификаторам
        // (не рабочая версия, когда в отпускной ведомости при отображении двойной продукт)
        public static bool CanDisplay(MeatRatio ratio, string productNumber, SpecialGrillSettings specialGrill)
        {
            // ParseSpecialGrillKind returns only None, WithoutOnion or WithoutSalt, so the
            // combined branch is not needed here.
            var kind = ParseSpecialGrillKind(productNumber, specialGrill);

            switch (ratio)
            {
                case MeatRatio.TenToOne:
                    if (kind == SpecialGrillKind.WithoutSalt)
                    {
                        return specialGrill.Meat10x1.DisplayMeatWithoutSalt;
                    }
                    if (kind == SpecialGrillKind.WithoutOnion)
                    {
                        return specialGrill.Meat10x1.DisplayMeatWithoutOnion;
                    }

                    return false;
                case MeatRatio.ThreeToOne:
                    if (kind == SpecialGrillKind.WithoutSalt)
                    {
                        return specialGrill.Meat3x1.DisplayMeatWithoutSalt;
                    }
                    return false;
                case MeatRatio.FourToOne:
                    if (kind == SpecialGrillKind.WithoutSalt)
                    {
                        return specialGrill.Meat4x1.DisplayMeatWithoutSalt;
                    }
                    return false;
                default:
                    return false;
            }
        }

        // Проверяем, отображать ли тип на тайле не только по названию продукта, но и по его SpecialGrillKind
        public static bool CanDisplay(MeatRatio ratio, SpecialGrillKind kind, SpecialGrillSettings specialGrill)
        {
            // Same rules as the product-number overload: a WithoutOnionAndSalt kind falls through
            // to false for every ratio, unlike the list overload.
            switch (ratio)
            {
                case MeatRatio.TenToOne:
                    if (kind == SpecialGrillKind.WithoutSalt)
                    {
                        return specialGrill.Meat10x1.DisplayMeatWithoutSalt;
                    }
                    if (kind == SpecialGrillKind.WithoutOnion)
                    {
                        return specialGrill.Meat10x1.DisplayMeatWithoutOnion;
                    }

                    return false;
                case MeatRatio.ThreeToOne:
                    if (kind == SpecialGrillKind.WithoutSalt)
                    {
                        return specialGrill.Meat3x1.DisplayMeatWithoutSalt;
                    }
                    return false;
                case MeatRatio.FourToOne:
                    if (kind == SpecialGrillKind.WithoutSalt)
                    {
                        return specialGrill.Meat4x1.DisplayMeatWithoutSalt;
                    }
                    return false;
                default:
                    return false;
            }
        }

        // Парсим SpecialGrillKind по артикулу
        public static SpecialGrillKind ParseSpecialGrillKind(string productNumber, SpecialGrillSettings specialGrill)
        {
            // Null, empty or whitespace input never matches a configured number.
            if (string.IsNullOrWhiteSpace(productNumber))
            {
                return SpecialGrillKind.None;
            }
            // Exact, case-sensitive comparison with the configured numbers; onion is checked
            // first, so if both settings hold the same number the result is WithoutOnion.
            var withoutOnion = productNumber == specialGrill.ProductNumbers.Onion;
            var withoutSalt = productNumber == specialGrill.ProductNumbers.Salt;

            if (withoutOnion)
            {
                return SpecialGrillKind.WithoutOnion;
            }

            if (withoutSalt)
            {
                return SpecialGrillKind.WithoutSalt;
            }

            return SpecialGrillKind.None;
        }

        // Получаем полное значение SpecialGrillKind для последовательности модификаторов
        public static SpecialGrillKind GetFullKindForModifiers(List<SpecialGrillInfo> specialGrillInfos)
        {
            if (!specialGrillInfos.Any())
            {
                return SpecialGrillKind.None;
            }

            // A single modifier's kind is returned as is, including None or an already combined
            // kind.
            if (specialGrillInfos.Count == 1)
            {
                return specialGrillInfos[0].Kind;
            }

            // None entries are skipped while result is still None, and the second non-None kind
            // decides the result. Examples: [None, WithoutSalt] gives WithoutSalt; [WithoutSalt,
            // WithoutSalt] gives WithoutSalt; [WithoutOnion, WithoutSalt] gives
            // WithoutOnionAndSalt; [WithoutOnionAndSalt, WithoutOnion] gives None; in
            // [WithoutOnion, WithoutOnion, WithoutSalt] the third item is never read.
            var result = SpecialGrillKind.None;
            foreach (var specialGrillKind in specialGrillInfos.Select(specialGrill => specialGrill.Kind))
            {
                if (result == SpecialGrillKind.None)
                {
                    result = specialGrillKind;
                    continue;
                }
                if (result == specialGrillKind)
                {
                    return result;
                }
                if (result == SpecialGrillKind.WithoutOnion && specialGrillKind == SpecialGrillKind.WithoutSalt)
                {
                    return SpecialGrillKind.WithoutOnionAndSalt;
                }
                if (result == SpecialGrillKind.WithoutSalt && specialGrillKind == SpecialGrillKind.WithoutOnion)
                {
                    return SpecialGrillKind.WithoutOnionAndSalt;
                }
                return SpecialGrillKind.None;
            }
            // Reached when no second non-None kind exists, for example [WithoutSalt, None] gives
            // WithoutSalt.
            return result;
        }
    }
}
