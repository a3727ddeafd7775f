// Client script of DateTimeTextBox: its box calls date_onkeydown on each key pressed in it.

// On a character key, clears the format shown in place of an empty value (pattern, e.g.
// "mm/dd/yy") and lets through only digits, "/" in dates, ":" in times and a space between both.
function date_onkeydown(type, pattern)
{
	var e = window.event;
	var box = e.target || e.srcElement;
	if (e.key.length != 1 || e.ctrlKey || e.metaKey)
	{
		return;
	}
	if (box.value == pattern)
	{
		box.value = "";
	}
	var allowed = "0123456789" + (type != "timeOnly" ? "/" : "") + (type != "dateOnly" ? ":" : "") + (type == "dateTime" ? " " : "");
	if (allowed.indexOf(e.key) < 0)
	{
		e.preventDefault();
	}
}
