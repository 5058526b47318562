/*
 * Mirrors Google Play services' Status: the outcome code of a call, 0 meaning success.
 */
namespace Com.Google.Android.Gms.Common.Api {
	public class Status {
		private readonly int statusCode;

		public Status(int statusCode) {
			this.statusCode = statusCode;
		}

		public int getStatusCode() {
			return statusCode;
		}

		public bool isSuccess() {
			return statusCode <= 0;
		}
	}
}
