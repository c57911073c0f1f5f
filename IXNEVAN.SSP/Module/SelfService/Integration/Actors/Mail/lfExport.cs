/*
 * Holds the static HTML used as the source for the checklist PDF attachment. The create-mail actor
 * renders this text through the JavaScript body helper with the ticket JSON before converting it
 * to PDF. Any change here changes every generated checklist PDF.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.Mail
{
    public class lfExport
    {
        /// <summary>
        /// Public, static and mutable, so an assignment anywhere in the process changes the
        /// template for all later PDFs. As a verbatim string, a double quote in the markup must be
        /// written twice, so single quotes are used for HTML attributes.
        /// </summary>
        public static string pdfTemplate = @"
<html>
<body>

<style>
.header {
	font-weight: bold;
}

.answer td {
	padding-bottom: 15px;
}

* {
  font-family: sans-serif;
}

</style>

<p>
<h1>Förenklad checklista ny behandling av personuppgifter</h1>
</p>

<table>
	<tr class='header'>
		<td>Projektnamn/Uppdragsnamn</td>
	</tr>
	<tr class='answer'>
		<td>Kanpanj</td>
	</tr>
	<tr class='header'>
		<td>Beskrivning av nytt projekt/behandling</td>
	</tr>
	<tr class='answer'>
		<td>Lorem ipsum dolor sit amet, consectetur adipiscing elit. Cras imperdiet sapien eget commodo feugiat. Proin.</td>
	</tr>
	<tr class='header'>
		<td>Används personuppgifterna på ett nytt sätt?</td>
	</tr>
	<tr class='answer'>
		<td>Nej</td>
	</tr>
	<tr class='header'>
		<td>Vem är beställare/ansvarig för projektet/behandlingen?</td>
	</tr>
	<tr class='answer'>
		<td>Anna Berg</td>
	</tr>
	<tr class='header'>
		<td>Varför genomförs behandlingen (insamling, bearbetning, lagring etc.)?</td>
	</tr>
	<tr class='answer'>
		<td>Lorem ipsum dolor sit amet, consectetur adipiscing elit. Donec vel consectetur enim.</td>
	</tr>
	<tr class='header'>
		<td>Kommer personuppgifterna att hanteras av någon utanför Exempelbolaget?</td>
	</tr>
	<tr class='answer'>
		<td>Nej</td>
	</tr>
	<tr class='header'>
		<td>Vilken är den lagliga grunden?</td>
	</tr>
	<tr class='answer'>
		<td>xxxx</td>
	</tr>
	<tr class='header'>
		<td>Vilken typ av personuppgifter hanteras?</td>
	</tr>
	<tr class='answer'>
		<td>Lorem ipsum dolor sit amet, consectetur adipiscing elit.</td>
	</tr>
	<tr class='header'>
		<td>Hur länge kommer personuppgifterna att sparas?</td>
	</tr>
	<tr class='answer'>
		<td>10 år</td>
	</tr>
	<tr class='header'>
		<td>Var kommer personuppgifterna att sparas och vart?</td>
	</tr>
	<tr class='answer'>
		<td>I arkivet</td>
	</tr>
	<tr class='header'>
		<td>Vem ansvarar för att gallringen sker?</td>
	</tr>
	<tr class='answer'>
		<td>Per Ek</td>
	</tr>
	<tr class='header'>
		<td>Datum</td>
	</tr>
	<tr class='answer'>
		<td>2018-08-12</td>
	</tr>
		<tr class='header'>
		<td>Inskickat av</td>
	</tr>
	<tr class='answer'>
		<td>Lisa Holm</td>
	</tr>
</table>

<p><i>Informationsklassning intern</i></p>

</body>
</html>
";
    }
}
