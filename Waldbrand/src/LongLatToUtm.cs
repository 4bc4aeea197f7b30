/*
 * Projects a longitude and latitude given in degrees onto UTM. The zone and the band letter come
 * from plain division. Easting and northing, in metres, come from the series expansion of the
 * transverse Mercator projection around the zone's central meridian. The method keeps no state, so
 * one instance can be reused.
 */
using System;

namespace Waldbrand
{
    /// <summary>
    /// Umrechnung geografischer Koordinaten (WGS84) in UTM: transversale Mercator-Projektion, Zone
    /// aus der Länge, Breitenband-Buchstabe aus der Breite.
    /// </summary>
    public class LongLatToUtm
    {
        const double a = 6378137.0;                 // große Halbachse WGS84
        const double f = 1 / 298.257223563;         // Abplattung WGS84
        const double k0 = 0.9996;                   // Maßstab am Mittelmeridian

        public void ToUTM(double longitude, double latitude, out double easting, out double northing, out double zone, out string letter)
        {
            // Six-degree zones are counted from 180°W. Longitude 13.0 gives floor(193 / 6) + 1 =
            // 33. Longitude 180 would give 61 and is held at 60.
            zone = Math.Floor((longitude + 180) / 6) + 1;
            if (zone > 60)
            {
                zone = 60;
            }
            // Eight-degree bands are counted from 80°S, with the latitude clamped to [-80, 84].
            // 51.0 gives floor(131 / 8) = 16, the letter U. 84 gives index 20, which is why X
            // appears twice.
            letter = "CDEFGHJKLMNPQRSTUVWXX".Substring((int)Math.Floor((Math.Max(-80, Math.Min(84, latitude)) + 80) / 8), 1);

            double e2 = f * (2 - f);
            double ep2 = e2 / (1 - e2);
            double phi = latitude * Math.PI / 180;
            // This is the central meridian of the zone: zone 33 gives 32 * 6 - 180 + 3 = 15°,
            // converted to radians.
            double lambda0 = ((zone - 1) * 6 - 180 + 3) * Math.PI / 180;

            double sin = Math.Sin(phi), cos = Math.Cos(phi), tan = Math.Tan(phi);
            double N = a / Math.Sqrt(1 - e2 * sin * sin);
            double T = tan * tan;
            double C = ep2 * cos * cos;
            double A = cos * (longitude * Math.PI / 180 - lambda0);

            // Meridianbogenlänge vom Äquator bis zur Breite
            double M = a * ((1 - e2 / 4 - 3 * e2 * e2 / 64 - 5 * e2 * e2 * e2 / 256) * phi
                          - (3 * e2 / 8 + 3 * e2 * e2 / 32 + 45 * e2 * e2 * e2 / 1024) * Math.Sin(2 * phi)
                          + (15 * e2 * e2 / 256 + 45 * e2 * e2 * e2 / 1024) * Math.Sin(4 * phi)
                          - (35 * e2 * e2 * e2 / 3072) * Math.Sin(6 * phi));

            // The 500000 m false easting keeps points west of the central meridian positive.
            easting = k0 * N * (A + (1 - T + C) * Math.Pow(A, 3) / 6
                              + (5 - 18 * T + T * T + 72 * C - 58 * ep2) * Math.Pow(A, 5) / 120) + 500000.0;

            northing = k0 * (M + N * tan * (A * A / 2 + (5 - T + 9 * C + 4 * C * C) * Math.Pow(A, 4) / 24
                                          + (61 - 58 * T + T * T + 600 * C - 330 * ep2) * Math.Pow(A, 6) / 720));
            if (latitude < 0)
            {
                northing += 10000000.0; // Südhalbkugel: falscher Nordwert
            }
        }
    }
}
