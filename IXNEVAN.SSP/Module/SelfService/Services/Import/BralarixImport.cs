/*
 * Turns a text export into a JSON array of request records. The file is split on the '¤' character
 * into fields. A running column index decides which JSON property each trimmed field fills, and
 * the parse helpers turn codes into ids and display strings. A row ends after twenty fields or
 * when a raw field ends with a line break. A record is kept only if its title field was non-empty.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;


namespace IXNEVAN.SSP.Module.SelfService.Services.Import {
	public class BralarixImport {

		/// <summary>
		/// Lower-cases and trims the code before matching; empty text, unknown text and "jd" all
		/// give the same result as "cdm".
		/// </summary>
		static String parseResponsibleId(String str) {
			if (String.IsNullOrEmpty(str)) return "CDM";
			str = str.ToLower().Trim();
			if ("cdm".Equals(str)) return "CDM";
			if ("nf".Equals(str)) return "NF";
			if ("norvevo".Equals(str)) return "Norvevo";
			if ("qs".Equals(str)) return "QS";
			if ("cs".Equals(str)) return "CS";		// Customer Service
			if ("jd".Equals(str)) return "CDM";
			return "CDM";
		}

		/// <summary>
		/// Display-name counterpart of parseResponsibleId, with the same codes and the same
		/// fallback to the "cdm" result.
		/// </summary>
		static String parseResponsibleStr(String str) {
			if (String.IsNullOrEmpty(str)) return "Marc";
			str = str.ToLower().Trim();
			if ("cdm".Equals(str)) return "Marc";
			if ("nf".Equals(str)) return "Luc";
			if ("norvevo".Equals(str)) return "Norvevo";
			if ("qs".Equals(str)) return "Paul";
			if ("cs".Equals(str)) return "Customer Service";		// Customer Service
			if ("jd".Equals(str)) return "Marc";
			return "Marc";
		}

		/// <summary>
		/// Returns 0 for empty or unknown text; "conception" and "optique" both map to 3.
		/// </summary>
		static int parseTypeOfRequestId(String str) {
			if (String.IsNullOrEmpty(str)) return 0;
			str = str.ToLower().Trim();
			if ("achat".Equals(str)) return 1;
			if ("devis".Equals(str)) return 2;
			if ("conception".Equals(str)) return 3;
			if ("optique".Equals(str)) return 3;
			if ("plans".Equals(str)) return 4;
			return 0;
		}

		/// <summary>
		/// Follows the ids from parseTypeOfRequestId, shows "optique" as "Conception", and returns
		/// "" wherever the id would be 0.
		/// </summary>
		static String parseTypeOfRequestStr(String str) {
			if (String.IsNullOrEmpty(str)) return "";
			str = str.ToLower().Trim();
			if ("achat".Equals(str)) return "Achat";
			if ("devis".Equals(str)) return "Devis";
			if ("conception".Equals(str)) return "Conception";
			if ("optique".Equals(str)) return "Conception";
			if ("plans".Equals(str)) return "Plans";
			return "";
		}

		/// <summary>
		/// Codes are matched after lower-casing and trimming, so " AF " gives 1; unknown text gives
		/// 0.
		/// </summary>
		static int parseStatusId(String str) {
			if (String.IsNullOrEmpty(str)) return 0;
			str = str.ToLower().Trim();
			if ("af".Equals(str)) return 1;     // a faire
			if ("f".Equals(str)) return 2;     // fait
			if ("annulée".Equals(str)) return 3;
			return 0;
		}

		static String parseStatusStr(String str) {
			if (String.IsNullOrEmpty(str)) return "";
			str = str.ToLower().Trim();
			if ("af".Equals(str)) return "A faire";     // a faire
			if ("f".Equals(str)) return "Fait";     // fait
			if ("annulée".Equals(str)) return "Annulée";
			return "";
		}

		public static JArray import() {
			var lines = File.ReadAllText("C:/temp/marc_data3.txt");
			var list = lines.Split('¤');

			// ix is the column within the current row and goes back to 0 when a row closes.
			int ix = 0;
			int ix_row = 0;

			JArray jarray = new JArray();
			JObject item = new JObject();

			bool hasTitle = false;

			foreach (String item0 in list)
			{
				String l = item0.Trim();
				if (ix == 0)
				{
				}
				else if (ix == 1)
				{
					item["title"] = l;
					if (!String.IsNullOrEmpty(l))
					{
						hasTitle = true;
					}
				}
				else if (ix == 2) // type of Request
				{
					item["typeOfRequest"] = parseTypeOfRequestId(l);
					item["typeOfRequestStr"] = parseTypeOfRequestStr(l);
				}
				else if (ix == 3)
				{
					item["dateOfTheRequest"] = l;
					// ParseExact throws FormatException for an empty or differently formatted
					// date, which stops the whole import; the deadline is set eleven days after
					// the request date.
					var dateOfTheRequest = DateTime.ParseExact(l, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);

					dateOfTheRequest = dateOfTheRequest.AddDays(11);
					item["deadlineOfAnswer"] = dateOfTheRequest;
				}
				else if (ix == 4)
				{
					item["dateOfCustomerNeed"] = l;
				}
				else if (ix == 5)
				{
					item["norvevoSite"] = l;
				}
				else if (ix == 6)
				{
					item["supplier"] = l;
				}
				else if (ix == 7)
				{
					item["description"] = l;
				}
				else if (ix == 8)
				{ // responsable = no
				}
				else if (ix == 9)
				{ // responsible = CDM
					item["responsible"] = parseResponsibleId(l);
					item["responsibleStr"] = parseResponsibleStr(l);
				}
				else if (ix == 10)
				{ // Statut = F, AF
					item["status"] = parseStatusId(l);
					item["statusStr"] = parseStatusStr(l);
				}
				else if (ix == 11)
				{
					// Date de réponse = date
					item["dateOfAnswer"] = l;
				}
				else if (ix == 12)
				{
					//Date de réception fournisseur = date
					item["supplierResponseDate"] = l;
				}
				else if (ix == 13)
				{
					// Delta = no (computation of the two previous fields)
				}
				else if (ix == 14)
				{
					// Motif = String
					item["reason"] = l;
				}
				else if (ix == 15)
				{
					// Budget Annuel
					item["annualBudget"] = l;
				}
				else if (ix == 16)
				{
					// Prescripteur = String
					item["prescriber"] = l;
				}
				else if (ix == 17)
				{
					item["costTakeOut"] = l;
				}
				else if (ix == 18)
				{
					item["emission"] = l;
				}
				else if (ix == 19)
				{
				}
				else if (ix == 20)
				{
				}

				ix++;
				// EndsWith checks the untrimmed field, so a line break just before the next '¤'
				// closes the row. For example, a status field "F\r\n" at column 10 is stored as 2
				// and "Fait", and then the row closes.
				if (ix == 20 || item0.EndsWith("\r\n")) { // row is done
					if (hasTitle) {
						jarray.Add(item);	// end of title is end of row
					}

					// A new JObject is needed because the previous one now sits in the array, and
					// reusing it would overwrite the stored record.
					item = new JObject();
					hasTitle = false;
					ix = 0;
					ix_row++;
				}
			}

			return jarray;
		}

	}
}
