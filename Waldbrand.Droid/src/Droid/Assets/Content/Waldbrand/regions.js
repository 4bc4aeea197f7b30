// Platzhalter-Datei: Umrisse und Namen der Regionen stehen nicht in den Quellen.
// Form eines Eintrags: { id: 1, name: '...', outline: [[lon, lat], [lon, lat], ...] }
var REGIONS = [];
