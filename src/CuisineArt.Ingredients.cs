/*
 * Builds food models procedurally by feeding geometry calls to a Builder. IndividualFoodLate turns
 * dish ids 23 to 44 into a fixed arrangement of shared pieces such as vessels, cuts, ribbons,
 * berries and mushroom slices, and passes any other id on to IndividualFoodLast. IngredientShape
 * sorts one piece into a shape kind using its material, its size and a number taken from its id,
 * counts that kind in the shared ShapeAudit dictionary, and then either hands the piece to
 * HandCut, emits a small pyramid, or tessellates a deformed ellipsoid and adds surface detail.
 * WholeMushroom lathes a capped mushroom onto a stem under an optional tilt.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HearthTable;

internal static partial class CuisineArt
{
    /// <summary>
    /// Returns true once the dish for the given id has been emitted into the builder. Every id the
    /// switch does not handle is passed to IndividualFoodLast, which supplies the return value in
    /// that case.
    /// </summary>
    private static bool IndividualFoodLate(Builder b, int id)
    {
        switch (id)
        {
            // Each dish label carries two numbers that match the first two Vessel arguments,
            // where a vessel is used; most other dishes keep their pieces inside roughly that
            // footprint.
            case 23: // Brown Stew 0.144, 0.119
                Vessel(b, .144f, .119f, "stewGold", "stoneBowl134", 28);
                // The four cuts sit on a 2x2 grid. i % 2 gives 0,1,0,1, so x is -.051 or +.051,
                // and the integer division i / 2 gives 0,0,1,1, so z is -.043 or +.043. The turn i
                // * 47 - 10 gives -10, 37, 84 and 131.
                for (int i = 0; i < 4; i++) Cut(b, "roast", "cut", P((i % 2 - .5f) * .102f, .116f, (i / 2 - .5f) * .086f), P(.072f, .028f, .068f), i * 47 - 10, 1);
                // Four ribbons are spaced .034 apart and centred on x = 0, since i - 1.5 runs -1.5
                // to 1.5, and each is turned 23 more than the one before.
                for (int i = 0; i < 4; i++) Ribbon(b, "pale", P((i - 1.5f) * .034f, .127f, .007f), .092f, .006f, i * 23, .031f, .005f);
                MushroomSlice(b, P(-.007f, .128f, -.07f), .57f, 70f, false);
                return true;
            case 24: // Onion Soup 0.124, 0.097
                Vessel(b, .124f, .097f, "broth", "clay", 26);
                for (int i = 0; i < 13; i++)
                {
                    // A step of 1.97 radians per ribbon scatters the 13 ribbons around an ellipse
                    // of about .046 by .043 instead of stacking them in order. Every third ribbon
                    // uses onionGlaze134, and odd ribbons are set .005 higher and .013 longer.
                    var a = i * 1.97f;
                    Ribbon(b, i % 3 == 0 ? "onionGlaze134" : "pale", P(Mathf.Cos(a) * .046f, .09f + i % 2 * .005f, Mathf.Sin(a) * .043f), .064f + i % 2 * .013f, .006f, i * 57, .024f, .005f);
                }
                Ribbon(b, "glazeHoney", P(-.015f, .097f, .024f), .058f, .004f, 54f, .016f, .001f);
                return true;
            case 25: // Roasted Ribs 0.176, 0.078
                Vessel(b, .176f, .078f, "sauce", "stoneBowl134", 30);
                Cut(b, "roast", "roast", P(-.061f, .108f, -.022f), P(.124f, .101f, .126f), -21, 3);
                Cut(b, "roast", "cut", P(.064f, .098f, .015f), P(.116f, .068f, .157f), 12, 2);
                Ribbon(b, "sauce", P(.053f, .134f, .011f), .089f, .016f, 71f, .014f, .003f);
                for (int i = 0; i < 5; i++) Berry(b, "gold", P(-.04f + i * .017f, .081f, .11f + i % 2 * .008f), .014f);
                return true;
            case 26: // Hand-made Mince 0.153, 0.119
                // The four mince balls are placed at angle steps of 1.63 radians on an ellipse.
                // Each ball then gets three small cream cuts on its top, offset from the ball's
                // own centre p.
                for (int i = 0; i < 4; i++)
                {
                    var a = i * 1.63f;
                    var p = P(Mathf.Cos(a) * .069f, .049f, Mathf.Sin(a) * .061f);
                    b.Ellipsoid("roast", p, P(.098f, .086f, .092f), 18, 12);
                    for (int j = 0; j < 3; j++) Cut(b, "cream", "cream", p + P((j - 1) * .013f, .041f, .006f), P(.005f, .004f, .008f), j * 34, 3);
                }
                Cut(b, "roast", "cut", P(.003f, .025f, .091f), P(.102f, .034f, .056f), -12, 0);
                for (int i = 0; i < 9; i++) Cut(b, "cream", "cream", P(-.031f + i * .008f, .042f, .087f + i % 2 * .007f), P(.005f, .003f, .004f), i * 29, 2);
                return true;
            case 27: // Scotch Fillet 0.153, 0.101
                Vessel(b, .153f, .101f, "stewGold", "clay", 30);
                Grains(b, P(0, .092f, 0), 48, .115f, 1.9f);
                Cut(b, "roast", "cut", P(-.061f, .107f, .019f), P(.096f, .047f, .068f), 30, 3);
                Cut(b, "roast", "cut", P(.046f, .108f, -.026f), P(.104f, .052f, .083f), -16, 0);
                for (int i = 0; i < 4; i++) Berry(b, "gold", P(.067f - i * .023f, .098f, .068f + i % 2 * .012f), .018f);
                return true;
            case 28: // Steamed Bun 0.144, 0.115
                for (int i = 0; i < 2; i++)
                {
                    // The two buns sit either side of the centre, at x = ±.0635 and z = ±.0245.
                    var p = P((i - .5f) * .127f, .062f, (i - .5f) * .049f);
                    b.Ellipsoid("doughSoft", p, P(.144f, .115f, .138f), 20, 12);
                    for (int j = 0; j < 7; j++)
                    {
                        // Seven crease ribbons are spaced evenly around each bun top, 2π/7 apart.
                        // Each one is turned by its own spoke angle, converted to degrees and
                        // negated.
                        var a = j * Mathf.PI * 2f / 7f;
                        Ribbon(b, "split", p + P(Mathf.Cos(a) * .028f, .047f, Mathf.Sin(a) * .028f), .036f, .003f, -a * Mathf.Rad2Deg, .004f, .006f);
                    }
                }
                Cut(b, "doughSoft", "cream", P(.095f, .017f, .099f), P(.083f, .035f, .049f), -23, 2);
                Berry(b, "gold", P(.095f, .035f, .1f), .015f);
                return true;
            case 29: // Meat Pie 0.157, 0.119
                // The two arrays give the pie crust's lathe profile point by point. The first
                // holds radii, which start and end at 0 so the shape is closed at both ends, and
                // the second holds heights, rising from .005 to .104.
                b.Lathe("crust", P(-.028f, 0, -.022f), new[] { 0f, .115f, .123f, .116f, .087f, 0f }, new[] { .005f, .005f, .028f, .072f, .099f, .104f }, 28);
                // Each pass lays two crust strips, at +38 and -42 degrees and .006 apart in
                // height, so the five passes form a lattice over the pie top.
                for (int i = 0; i < 5; i++)
                {
                    Ribbon(b, "crust", P(-.078f + i * .025f, .099f, -.017f), .143f, .012f, 38, .002f, .003f);
                    Ribbon(b, "crust", P(-.078f + i * .025f, .105f, -.017f), .142f, .01f, -42, .002f, .003f);
                }
                Cut(b, "crust", "darkcut", P(.077f, .038f, .098f), P(.149f, .068f, .087f), -18, 2);
                for (int i = 0; i < 5; i++) Cut(b, "cut", "cut", P(.045f + i * .016f, .071f, .096f + i % 2 * .012f), P(.014f, .006f, .013f), i * 37, 1);
                return true;
            case 30: // Bloodworm Toast 0.217, 0.107
                Cut(b, "bloodCrust", "bloodGrain", P(-.036f, .058f, -.041f), P(.217f, .106f, .096f), 7, 0);
                for (int i = 0; i < 3; i++)
                {
                    // The three toast slices step forward and slightly upward along a diagonal,
                    // and each one gets a small scatter of grains just above its own centre. The
                    // loop index is passed to Grains as the last argument.
                    var p = P(-.004f + i * .034f, .02f + i * .005f, .037f + i * .038f);
                    Cut(b, "bloodCrust", "bloodGrain", p, P(.179f, .028f, .050f), 7, 0);
                    Grains(b, p + Vector3.up * .014f, 15, .022f, i);
                }
                for (int i = 0; i < 12; i++)
                    Cut(b, "cream", "cream", P(-.117f + i * .014f, .110f, -.041f + i % 2 * .009f), P(.004f, .002f, .004f), i * 33, 3);
                return true;
            case 31: // Root Soup 0.161, 0.088
                Vessel(b, .161f, .088f, "creamSoup134", "stoneBowl134", 28);
                for (int i = 0; i < 6; i++) Ribbon(b, "cut", P(-.059f + i * .023f, .091f, Mathf.Sin(i * 1.3f) * .042f), .109f, .029f, i * 17 - 44, .033f, .017f);
                MushroomSlice(b, P(.075f, .096f, -.038f), .82f, 71f, false);
                MushroomSlice(b, P(-.081f, .098f, .044f), .74f, -51f, false);
                for (int i = 0; i < 3; i++) Cut(b, "carrotSkin134", "carrotCut134", P(.057f - i * .024f, .091f, .093f), P(.012f, .013f, .053f), 26, 1);
                return true;
            case 32: // Mushroom Jeon 0.161, 0.108
                MushroomJeon(b);
                return true;
            case 33: // Earth Egg 0.144, 0.137
                Souffle(b);
                return true;
            case 34: // Millet Porridge 0.143, 0.083
                Vessel(b, .143f, .083f, "magePorridge134", "clay", 30);
                Grains(b, P(0, .075f, 0), 73, .114f, 2.1f);
                MushroomSlice(b, P(-.028f, .083f, .009f), 1.1f, -22f, true);
                MushroomSlice(b, P(.067f, .079f, -.052f), .58f, 79f, true);
                Ribbon(b, "mushroomSoup", P(.017f, .080f, .067f), .095f, .004f, 21f, .022f, .002f);
                return true;
            case 35: // Greydwarf Mushroom Soup 0.113, 0.085
                Vessel(b, .113f, .069f, "mushroomSoup", "clay", 24);
                for (int i = 0; i < 3; i++)
                {
                    var p = P((i - 1) * .048f, .073f, (i % 2 - .5f) * .044f);
                    MushroomSlice(b, p, .89f, i * 77, true);
                    Ribbon(b, "glazeHoney", p + P(0, .010f, .007f), .049f, .006f, i * 77, .012f, .002f);
                }
                return true;
            case 36: // Seasalt Salad 0.157, 0.137
                ColdSalad(b);
                return true;
            case 37: // Volcanic Galette 0.145, 0.088
                VolcanicGalette(b);
                return true;
            case 38: // Sizzling Cutlet 0.255, 0.079
                for (int i = 0; i < 6; i++)
                {
                    // t runs from -.30 to 1.25 radians in steps of .31. This places six cuts along
                    // an elliptical arc centred near (-.059, -.031), and each cut is smaller than
                    // the last. The turn -t in degrees + 90 keeps each cut square to the arc.
                    float t = -.30f + i * .310f;
                    var p = P(Mathf.Cos(t) * .115f - .059f, .033f + i * .001f, Mathf.Sin(t) * .097f - .031f);
                    Cut(b, "roast", "roast", p, P(.072f - i * .005f, .057f - i * .005f, .083f - i * .008f), -t * Mathf.Rad2Deg + 90f, 1);
                }
                for (int i = 0; i < 4; i++)
                    Ribbon(b, "berryReduction134", P(-.058f + i * .029f, .040f, .043f), .055f, .008f, 35f, .015f, .003f);
                Fern(b, P(-.103f, .018f, -.023f), 64, .9f);
                return true;
            case 39: // Tangled Loops 0.263, 0.137
                Tube(b, "sausageSkin134", P(-.024f, .043f, -.040f), .264f, .033f, .034f, -13, true);
                Tube(b, "sausageSkin134", P(.018f, .043f, .046f), .198f, .034f, -.028f, -9, false);
                b.Rod("sausageSkin134", P(.116f, .043f, .046f), P(.135f, .040f, .035f), .010f, 9);
                Disc(b, "sausageSkin134", P(.115f, .009f, .096f), .043f, .024f);
                Disc(b, "darkcut", P(.115f, .034f, .096f), .037f, .006f);
                // Eight small cuts are laid around the coil's end disc with a 2.4 radian step,
                // alternating cream and berry on the outside.
                for (int i = 0; i < 8; i++) Cut(b, i % 2 == 0 ? "cream" : "berry", "cut", P(.115f + Mathf.Cos(i * 2.4f) * .023f, .041f, .096f + Mathf.Sin(i * 2.4f) * .023f), P(.007f, .003f, .006f), i * 37, 3);
                return true;
            case 40: // Forest Stew 0.149, 0.105
                Vessel(b, .149f, .105f, "mushroomSoup", "stoneBowl134", 30);
                for (int i = 0; i < 5; i++) Ribbon(b, "creamSoup134", P(Mathf.Cos(i) * .038f, .094f, Mathf.Sin(i) * .034f), .088f, .008f, i * 37, .029f, .002f);
                MushroomSlice(b, P(-.061f, .103f, -.027f), .89f, -18f, true);
                MushroomSlice(b, P(.051f, .101f, .032f), .81f, 83f, false);
                for (int i = 0; i < 5; i++) Berry(b, "berry", P(.012f + i * .013f, .097f, -.077f + i % 2 * .007f), .012f);
                return true;
            case 41: // Hunter's Plate 0.185, 0.117
                Cut(b, "roast", "roast", P(-.054f, .055f, -.031f), P(.150f, .094f, .157f), -31, 3);
                for (int i = 0; i < 3; i++) Cut(b, "roast", "cut", P(.068f + i * .013f, .019f, .001f + i * .043f), P(.117f, .030f, .070f), -18, 2);
                Fern(b, P(-.097f, .017f, .086f), 54f, 1.04f);
                Fern(b, P(-.057f, .015f, .096f), 31f, .81f);
                for (int i = 0; i < 5; i++) Berry(b, "berry", P(.011f + i * .022f, .016f, -.104f + i % 2 * .007f), .018f);
                return true;
            case 42: // Ember Roast 0.185, 0.114
                EmberRoast(b);
                return true;
            case 43: // Deeproot Stew 0.159, 0.115
                Vessel(b, .159f, .115f, "stewRed", "clay", 28);
                Cut(b, "roast", "cut", P(-.05f, .123f, -.024f), P(.103f, .056f, .077f), -14, 0);
                Cut(b, "roast", "cut", P(.044f, .119f, .037f), P(.084f, .049f, .095f), 39, 3);
                Cut(b, "cream", "cream", P(.066f, .116f, -.066f), P(.057f, .030f, .069f), 17, 2);
                Cut(b, "cream", "cream", P(-.068f, .119f, .071f), P(.049f, .032f, .057f), -37, 2);
                for (int i = 0; i < 3; i++) Berry(b, "lingonSkin134", P(-.007f + i * .019f, .110f, -.079f), .013f);
                return true;
            case 44: // Silver Cream Soup 0.145, 0.086
                Vessel(b, .145f, .086f, "creamSoup134", "stoneBowl134", 30);
                // This is the same 2x2 layout as Brown Stew, with spacings of .091 on x and .08 on
                // z.
                for (int i = 0; i < 4; i++) Cut(b, "cream", "mushroomCut134", P((i % 2 - .5f) * .091f, .084f, (i / 2 - .5f) * .08f), P(.05f, .019f, .074f), i * 51, 2);
                MushroomSlice(b, P(.024f, .098f, -.01f), .80f, 51f, true);
                Leaf(b, P(-.052f, .098f, -.052f), .057f, 34);
                Leaf(b, P(.059f, .096f, .052f), .049f, -31);
                return true;
        }
        // Ids outside 23 to 44 land here.
        return IndividualFoodLast(b, id);
    }

    /// <summary>
    /// Raises the magnitude to the given power but keeps the sign. For example, -0.25 with power .5
    /// gives -0.5. A power below 1 pushes values toward ±1, which makes the ellipsoid boxier: cos
    /// 0.5 with power .69 becomes about 0.62.
    /// </summary>
    private static float SignedPower(float x, float power) => Mathf.Sign(x) * Mathf.Pow(Mathf.Abs(x), power);

    /// <summary>
    /// The checks below run in a fixed order, and the first one that matches decides the kind.
    /// Moving a line changes which pieces it applies to.
    /// </summary>
    private static void IngredientShape(Builder b, string id, string material, Vector3 p, Vector3 size)
    {
        // Everything from character 5 onward in the id must parse as an integer. An id of exactly
        // five characters gives an empty string and int.Parse throws, and a shorter id makes
        // Substring throw.
        var n = int.Parse(id.Substring(5));
        var diameter = Mathf.Max(size.x, size.z);
        // The seed mixes position and n into a noise phase, so that identical pieces at different
        // spots are not deformed alike. For p = (.1, 0, .2) and n = 26 it is 11.3 + 39.4 + 26 =
        // 76.7, and HandCut receives its truncation, 76.
        var seed = p.x * 113f + p.z * 197f + p.y * 53f + n;
        // A piece counts as flat when its height is under a fifth of its widest horizontal extent.
        // For example, height .01 against diameter .08 gives .01 < .016.
        var flat = size.y < diameter * .2f;
        // A gold piece of size .018 on every axis is a berry, because .018 < .052 and its height
        // .018 > .0054.
        var berry = material is "berry" or "blue" or "lingonSkin134" or "gold" && diameter < .052f && size.y > diameter * .3f;
        var hand = material is "cream" or "pale" && diameter > .035f && n is 16 or 18 or 51;
        var mince = (Flesh(material) || material == "cut") && diameter > .05f && n is 26 or 54 or 60;
        var kind = hand ? "cut root vegetable"
            : berry ? "berry with skin and calyx"
            : material.StartsWith("cap_") ? "mushroom cap"
            : mince ? "hand-shaped minced meat"
            : Flesh(material) && !flat && diameter > .035f ? "carved roast"
            : material is "sauce" or "glazeHoney" or "carrotGlaze134" || material.StartsWith("stew") ? "flowing sauce"
            : n is 22 && diameter > .070f ? "scraped frozen scoop"
            : material == "mushroomCream" || material == "cream" && n == 15 ? "folded puree"
            : diameter < .027f ? "cut garnish fragment"
            : material == "doughSoft" ? "creased steamed dough"
            : material == "crust" && !flat ? "broken baked crust"
            : flat ? "sliced ingredient"
            : material is "green" or "leaf" ? "folded leaf"
            : "cooked irregular ingredient";
        // ShapeAudit is shared static state that keeps growing. It counts, for each id, how many
        // pieces received each kind, and every call adds one.
        if (!ShapeAudit.TryGetValue(id, out var audit)) ShapeAudit[id] = audit = new Dictionary<string, int>();
        if (!audit.ContainsKey(kind)) audit[kind] = 0;
        audit[kind]++;
        if (hand)
        {
            HandCut(b, material, p, size, (int)seed);
            return;
        }
        if (kind == "cut garnish fragment")
        {
            // The garnish is a five-point pyramid. Four base corners sit slightly below the centre
            // and one apex sits .40 of the height above it. Four side triangles and a base quad
            // close it.
            var a = p + Vector3.Scale(size, new Vector3(-.48f, -.18f, -.32f));
            var c = p + Vector3.Scale(size, new Vector3(.45f, -.13f, -.28f));
            var d = p + Vector3.Scale(size, new Vector3(.24f, -.12f, .46f));
            var e = p + Vector3.Scale(size, new Vector3(-.35f, -.18f, .30f));
            var f = p + Vector3.Scale(size, new Vector3(.03f, .40f, .01f));
            b.Tri(material, a, f, c); b.Tri(material, c, f, d); b.Tri(material, d, f, e); b.Tri(material, e, f, a); b.Quad(material, a, c, d, e);
            return;
        }
        // This maps angle (around y) and latitude (-π/2 at the bottom to π/2 at the top) to a
        // point on a deformed ellipsoid. The unit shape is scaled by half the size, so it spans
        // roughly ±size/2 around p. Each kind changes the exponent, noise and vertical profile.
        Func<float, float, Vector3> sample = (angle, latitude) =>
        {
            var horizontal = Mathf.Cos(latitude);
            var vertical = Mathf.Sin(latitude);
            var power = kind == "carved roast" ? .69f : kind == "sliced ingredient" ? .73f : kind == "broken baked crust" ? .82f : 1f;
            var cos = SignedPower(Mathf.Cos(angle) * horizontal, power);
            var sin = SignedPower(Mathf.Sin(angle) * horizontal, power);
            var y = vertical;
            var noise = Mathf.Sin(angle * 3f + seed) * Mathf.Cos(latitude * 2.3f) + .45f * Mathf.Sin(angle * 5f - seed + latitude * 3f);
            if (kind == "berry with skin and calyx")
            {
                var surface = 1f + .055f * noise;
                cos *= surface;
                sin *= surface;
                // This subtracts a dimple at the top pole. At the pole, horizontal is 0 and y
                // drops by .15. At the equator, exp(-18) makes the term vanish.
                y -= .15f * Mathf.Exp(-horizontal * horizontal * 18f) * Mathf.Max(0, vertical);
            }
            else if (kind == "mushroom cap")
            {
                cos *= 1f + .070f * noise;
                sin *= 1f + .055f * noise;
                // The underside is squashed to 45%. Raising the upper half to the power .65 rounds
                // the cap's dome outward.
                y = vertical < 0 ? vertical * .45f : Mathf.Pow(vertical, .65f);
                y += .050f * Mathf.Sin(angle * 7f + seed) * horizontal * horizontal;
            }
            else if (kind == "carved roast" || mince)
            {
                var carve = mince ? .055f : .027f;
                cos *= 1f + carve * noise;
                sin *= 1f + carve * Mathf.Sin(angle * 4f + latitude * 5f + seed);
                // Clamping y at -.77 cuts the bottom off flat, so a roast rests on the plate
                // instead of on a point.
                y = Mathf.Max(-.77f, vertical * (1f + carve * noise));
            }
            else if (kind == "creased steamed dough" || kind == "broken baked crust")
            {
                // cos^12 is near zero except in five narrow peaks around the ring. This pinches
                // the surface inward in thin creases, and the creases vanish toward the poles as
                // horizontal approaches 0.
                var wrinkle = Mathf.Pow(Mathf.Max(0, Mathf.Cos(angle * 5f + seed)), 12f) * horizontal;
                cos *= 1f + .040f * noise - .070f * wrinkle;
                sin *= 1f + .040f * noise - .070f * wrinkle;
                y = Mathf.Max(-.72f, vertical) - .045f * wrinkle;
            }
            else if (kind == "scraped frozen scoop" || kind == "folded puree")
            {
                var ripple = .040f * Mathf.Sin(angle * 4f + latitude * 3f + seed) * horizontal;
                cos *= 1f + ripple;
                sin *= 1f + ripple;
                y *= 1f + .055f * noise;
            }
            else if (kind == "flowing sauce" || kind == "sliced ingredient")
            {
                var flow = 1f + .070f * Mathf.Sin(angle * 5f + seed) + .040f * Mathf.Sin(angle * 9f - seed);
                cos *= flow;
                sin *= flow;
                // A sliced piece gets a plateau-like top. With vertical .5, .5^.28 ≈ .82, times
                // .72 gives about .59, where a plain ellipsoid would give .5. A sauce is simply
                // flattened to 70%.
                y = kind == "sliced ingredient" ? SignedPower(vertical, .28f) * .72f : vertical * .7f;
            }
            else
            {
                cos *= 1f + .040f * noise;
                sin *= 1f + .035f * Mathf.Sin(angle * 4f - latitude * 3f + seed);
                y = Mathf.Max(-.8f, vertical * (1f + .035f * noise));
            }
            return p + Vector3.Scale(new Vector3(cos, y, sin), size * .5f);
        };
        // Berries are tessellated with a coarser grid, 14 by 8 instead of 20 by 12.
        var around = berry ? 14 : 20; var rows = berry ? 8 : 12;
        // Estimates the surface normal from central differences along latitude and angle. The
        // cross product in this order points outward: at angle 0 on the equator, up crossed with
        // +z gives +x.
        Func<float, float, Vector3> outward = (a, t) =>
        {
            // At the exact pole the angle derivative is zero, so the cross product would collapse.
            // The latitude is therefore clamped .001 inside ±π/2, which keeps both differences
            // non-degenerate.
            var latitude = Mathf.Clamp(t, -1.5697963f, 1.5697963f);
            return Vector3.Cross(
                sample(a, latitude + .0004f) - sample(a, latitude - .0004f),
                sample(a + .0004f, latitude) - sample(a - .0004f, latitude)).normalized;
        };
        for (var row = 0; row < rows; row++)
            for (var i = 0; i < around; i++)
            {
                var a0 = i * Mathf.PI * 2f / around;
                var a1 = (i + 1) * Mathf.PI * 2f / around;
                // Rows run from the bottom pole to the top pole in equal latitude steps. Each quad
                // takes corner positions and normals in the same order.
                var t0 = -Mathf.PI * .5f + row * Mathf.PI / rows;
                var t1 = -Mathf.PI * .5f + (row + 1) * Mathf.PI / rows;
                b.SurfaceQuad(material, sample(a0, t0), sample(a0, t1), sample(a1, t1), sample(a1, t0), outward(a0, t0), outward(a0, t1), outward(a1, t1), outward(a1, t0));
            }
        if (berry && diameter > .014f)
        {
            // Separate apical skin/calyx contour so the fruit has an actual blossom end rather than a dimple.
            var calyx = sample(0, Mathf.PI * .5f);
            var calyxRadius = diameter * .115f;
            for (var sepal = 0; sepal < 5; sepal++)
            {
                var a = sepal * Mathf.PI * 2f / 5f;
                var a2 = a + .31f;
                b.Tri(material == "blue" ? "gill" : "berry", calyx + Vector3.up * .0003f,
                    calyx + new Vector3(Mathf.Cos(a) * calyxRadius, .0007f, Mathf.Sin(a) * calyxRadius),
                    calyx + new Vector3(Mathf.Cos(a2) * calyxRadius * .55f, .0007f, Mathf.Sin(a2) * calyxRadius * .55f));
            }
        }
        if (kind == "carved roast" || mince)
        {
            // Places 12 fibre marks, or 14 for mince, on the upper body. Stepping 2.399 radians,
            // about the golden angle, keeps them from lining up, and j % 4 cycles the latitude
            // through .45, .59, .73 and .87.
            for (var j = 0; j < (mince ? 14 : 12); j++)
            {
                var a = j * 2.399f + seed;
                var t = .45f + j % 4 * .14f;
                var point = sample(a, t);
                var aLine = (sample(a + .07f, t) - point).normalized;
                var bLine = (sample(a, t + .08f) - point).normalized;
                // Each mark is lifted .0009 along the normal so it lies on top of the surface.
                // Every fourth mark uses scorch.
                var move = outward(a, t) * .0009f;
                var width = diameter * (mince ? .017f : .011f);
                b.Tri(j % 4 == 0 ? "scorch" : mince ? "cut" : "fiber", point + move - aLine * width, point + move + bLine * diameter * .043f, point + move + aLine * width);
            }
        }
        if (kind is "creased steamed dough" or "broken baked crust" or "scraped frozen scoop")
        {
            for (var j = 0; j < 5; j++)
            {
                // Five crease lines start about 72 degrees apart. Each one is made of four rod
                // segments that climb .13 in latitude and drift .02 in angle per segment, and each
                // segment is lifted .001 off the surface.
                var a = j * 1.256f + seed;
                for (var K = 0; K < 4; K++)
                {
                    var t = .45f + K * .13f; var L = sample(a, t); var M = sample(a + .02f, t + .13f);
                    b.Rod(kind == "scraped frozen scoop" ? "purple" : "split", L + outward(a, t) * .001f, M + outward(a + .02f, t + .13f) * .001f, diameter * .004f, 5);
                }
            }
        }
    }

    /// <summary>
    /// When tilt is null, the identity rotation is used. Every local point goes through T, which
    /// rotates, scales by s and then adds p.
    /// </summary>
    private static void WholeMushroom(Builder b, Vector3 p, float s, string cap, Quaternion? tilt = null)
    {
        var rotation = tilt ?? Quaternion.identity;
        Func<Vector3, Vector3> T = q => p + rotation * q * s;
        // The stem leans slightly along local x. Its radius is multiplied by s directly, because
        // Rod receives it separately from the points that pass through T.
        b.Rod("cream", T(Vector3.zero), T(new Vector3(.007f, .035f, 0)), .011f * s, 10);
        // This is the cap profile from the centre of the underside outward and up to the crown.
        // Radius and height pairs are read together by index, and radius 0 at both ends closes the
        // cap.
        var radii = new[] { 0f, .013f, .030f, .043f, .041f, .025f, 0f };
        var heights = new[] { .021f, .023f, .023f, .030f, .042f, .055f, .060f };
        for (var i = 0; i < 6; i++)
            for (var j = 0; j < 20; j++)
            {
                var a = j * Mathf.PI / 10f; var c = (j + 1) * Mathf.PI / 10f;
                var h = heights[i + 1] - heights[i]; var d = radii[i + 1] - radii[i];
                Func<int, float, Vector3> P = (n, t) => T(new Vector3(Mathf.Cos(t) * radii[n], heights[n], Mathf.Sin(t) * radii[n]));
                // For a profile step with height change h and radius change d, (cos·h, -d, sin·h)
                // is perpendicular to the step direction (cos·d, h, sin·d). Their dot product is
                // hd - dh = 0. The underside bands get downward normals and the crown gets upward
                // ones.
                var n1 = rotation * new Vector3(Mathf.Cos(a) * h, -d, Mathf.Sin(a) * h).normalized;
                var n2 = rotation * new Vector3(Mathf.Cos(c) * h, -d, Mathf.Sin(c) * h).normalized;
                // The first two bands form the nearly flat underside between heights .021 and
                // .023, so they use gill. The remaining four use the cap material.
                b.SurfaceQuad(i < 2 ? "gill" : cap, P(i, a), P(i + 1, a), P(i + 1, c), P(i, c), n1, n1, n2, n2);
            }
        // Twelve thin radial rods are spaced 30 degrees apart. They run from radius .014 to .037
        // just under the cap to form the gills.
        for (var i = 0; i < 12; i++)
        {
            var a = i * Mathf.PI / 6f;
            b.Rod("gill", T(new Vector3(Mathf.Cos(a) * .014f, .020f, Mathf.Sin(a) * .014f)), T(new Vector3(Mathf.Cos(a) * .037f, .024f, Mathf.Sin(a) * .037f)), .0012f * s, 5);
        }
    }
}
