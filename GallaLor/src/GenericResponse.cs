/*
 * Carries a request status, which stays INTERNAL_ERROR until a caller sets another, and untyped
 * result data.
 */
using System.Net.Http;
using Newtonsoft.Json;

namespace GallaLor
{
	public class GenericResponse
	{
		public enum StatusCode
		{
			OK,
            UNAUTHORIZED,
			INTERNAL_ERROR
		}

		public StatusCode Status { get; set; }

		public object data;

		public GenericResponse ()
		{
			Status = StatusCode.INTERNAL_ERROR;
		}
	}
}
