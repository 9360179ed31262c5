/*
 * Holds shared constants; SelfDistributedId is the fixed identifier string "sd".
 */
namespace ZalroDex.Common
{
	public static class Constants
	{
		public const string SelfDistributedId = "sd";
	}
}
