/*
 * Stand-in for the Facebook SDK for Unity (6.x): the HTTP method of a Graph API call.
 */
namespace Facebook {
	public enum HttpMethod {
		GET,
		POST,
		DELETE
	}
}
