/*
 * Builds the house as a grid of CCWohnung objects: EtagenAnzahl floors, each holding
 * FensterProEtage flats, centred horizontally on the layer and scaled by ReferenzScale. Each flat
 * is linked to its left and lower neighbours, added to the layer and the physics world, and
 * appended to mission.Wohnungen. GetJumpHeight reports the top floor's height.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using CocosSharp;


namespace FireFire
{
    public enum HausTyp
    {
        Zufall,
        BetonStein,
        BackSteinRot,
    }

    /// <summary>
    /// Das brennende Haus: die Wohnungen mit ihren Fenstern, Etage fuer Etage von unten nach oben.
    /// Masse in Referenzeinheiten der 1200x1800 Stage.
    /// </summary>
    public class CCHaus
    {
        const float WohnungsBreite = 220f;
        const float EtagenHoehe = 185f;
        const float ErsteEtage = 392f;

        private readonly MissionBase mission;

        public CCHaus(StageLayer layer, MissionBase mission)
        {
            this.mission = mission;
            float r = layer.ReferenzScale;
            // Left edge of the centred row. With a visible width of 1200, r = 1 and four flats,
            // this is (1200 - 880) / 2 = 160.
            float links = (layer.VisibleBoundsWorldspace.Size.Width - mission.FensterProEtage * WohnungsBreite * r) / 2;

            for (int y = 0; y < mission.EtagenAnzahl; y++)
            {
                for (int x = 0; x < mission.FensterProEtage; x++)
                {
                    var wohnung = new CCWohnung(new CCFensterNormal(), y);
                    wohnung.Scale = r;
                    // Centre of flat x on floor y. In the example above, flat 0 on floor 1 sits at
                    // x 270 and y LeerAbstand() + 577.
                    wohnung.Position = new CCPoint(links + (x + 0.5f) * WohnungsBreite * r, layer.LeerAbstand() + (ErsteEtage + y * EtagenHoehe) * r);
                    wohnung.Fenster.Scale = r;
                    wohnung.Fenster.Position = wohnung.Position;
                    wohnung.FirePosition = wohnung.Position;
                    wohnung.Fire.Position = wohnung.FirePosition;
                    wohnung.Smoke.Position = wohnung.FirePosition;

                    if (x > 0)
                    {
                        // Flats are appended row by row, so the last one added is the left
                        // neighbour in the same row.
                        wohnung.Linkes = mission.Wohnungen[mission.Wohnungen.Count - 1];
                        wohnung.Linkes.Rechtes = wohnung;
                    }
                    if (y > 0)
                    {
                        wohnung.Unten = mission.GetWohnung(x, y - 1);
                        wohnung.Unten.Oben = wohnung;
                    }

                    // Z-orders 10 to 13 stack the flat, window, smoke and fire in that order.
                    layer.AddChild(wohnung, 10);
                    layer.AddChild(wohnung.Fenster, 11);
                    layer.AddChild(wohnung.Smoke, 12);
                    layer.AddChild(wohnung.Fire, 13);
                    wohnung.AddToWorld(layer.World);
                    mission.Wohnungen.Add(wohnung);
                }
            }
        }

        /// <summary>
        /// Hoehe der obersten Etage (Referenzeinheiten).
        /// </summary>
        public float GetJumpHeight()
        {
            // Gives the value in reference units, without the layer's ReferenzScale.
            return ErsteEtage + (mission.EtagenAnzahl - 1) * EtagenHoehe;
        }
    }
}
