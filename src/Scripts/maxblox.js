// MaxBlox client script, included by app-frame.master.

// Save buttons (onclick="javascript:disableThis('<client id>', 'Saving....')"): shows the text on the button
// and disables it against a second click. The button is disabled only after the click has handed the form to
// the browser: a disabled submit button is not posted, and its server click needs its name in the post.
function disableThis(id, text) {
    var btn = document.getElementById(id);
    if (btn == null)
        return true;
    if (btn.getAttribute("data-mb-busy") == "1") {
        // a second click while the first post is on its way
        if (window.event && window.event.preventDefault)
            window.event.preventDefault();
        return false;
    }
    btn.setAttribute("data-mb-busy", "1");
    btn.value = text;
    window.setTimeout(function () { btn.disabled = true; }, 0);
    return true;
}

// Function Register: the system variable chosen in list DR_<i> goes into parameter box paramTB<i> as {!name};
// the first entry ("-- Select System Variables --") empties the box.
function loadSystem(i) {
    var list = document.getElementById("DR_" + i);
    var box = document.getElementById("paramTB" + i);
    if (list == null || box == null)
        return;
    box.value = (list.selectedIndex <= 0) ? "" : "{!" + list.value + "}";
}
