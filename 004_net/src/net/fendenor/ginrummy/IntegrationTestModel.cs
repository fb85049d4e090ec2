/*
 * Holds the login request that an integration test shares.
 */
using net.fendenor.ginrummy;

namespace net.fendenor.ginrummy
{
	public class IntegrationTestModel
	{
		public LoginRequest loginRequest;
	}
}
