/*
 * Nested classes describe a two-part response tree. RootObject holds a STATUS with a code and
 * text, and a RESPONSE with two lists of contact entries.
 */
using System.Collections.Generic;

namespace GallaLor
{
	public class ConfigModel
	{
		public ConfigModel ()
		{
		}

		public class STATUS
		{
			public STATUS ()
			{
			}

			public string CODE { get; set; }
			public string TEXT { get; set; }
		}

		public class Contattaci
		{
			public Contattaci ()
			{
			}

			public string id { get; set; }
			public string title { get; set; }
			/// <summary>
			/// Typed as object, so this entry's config can hold any structure without a dedicated
			/// class.
			/// </summary>
			public object config { get; set; }
		}

		public class Contattidraralin
		{
			public Contattidraralin ()
			{
			}

			public string tile { get; set; }
			public string email { get; set; }
			public string phone { get; set; }
			public string fax { get; set; }
		}

		public class RESPONSE
		{
			public RESPONSE ()
			{
			}

			public List<Contattaci> contattaci { get; set; }
			public List<Contattidraralin> contattidraralin { get; set; }
		}

		public class RootObject
		{
			public RootObject ()
			{
			}

			public STATUS STATUS { get; set; }
			public RESPONSE RESPONSE { get; set; }
		}
	}
}
