// Gemeinsames Skript aller Seiten: Weg zu C# und Hilfen zum Schreiben in die Seite.
// invokeCSharpAction(data) spritzt HybridWebViewRenderer nach dem ersten Laden ein.

function invokeCSCode(data) {
    invokeCSharpAction(data);
}

function setText(id, text) {
    document.getElementById(id).textContent = text;
}

function setHtml(id, html) {
    document.getElementById(id).innerHTML = html;
}

function button(text, data) {
    var b = document.createElement('button');
    b.textContent = text;
    b.onclick = function () { invokeCSCode(data); };
    return b;
}
