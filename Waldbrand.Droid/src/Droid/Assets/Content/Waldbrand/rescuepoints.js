// Platzhalter-Datei: die Rettungspunkte stehen nicht in den Quellen.
// Form eines Eintrags, neun Felder: [Nummer, Bezeichnung, Länge, Breite, Landkreis, Gemeinde, Lage, Zufahrt, Hinweis]
var RESCUE_POINTS = [];
