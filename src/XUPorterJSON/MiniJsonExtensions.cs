/*
 * Extension wrappers over MiniJSON. The decode helpers cast with as, so JSON whose top level is
 * another type gives null rather than an exception.
 */
using System.Collections;
using System.Collections.Generic;

namespace XUPorterJSON
{
	public static class MiniJsonExtensions
	{
		public static string toJson( this Hashtable obj )
		{
			return MiniJSON.jsonEncode( obj );
		}

		public static string toJson( this Dictionary<string, string> obj )
		{
			return MiniJSON.jsonEncode( obj );
		}


		public static ArrayList arrayListFromJson( this string json )
		{
			return MiniJSON.jsonDecode( json ) as ArrayList;
		}


		public static Hashtable hashtableFromJson( this string json )
		{
			return MiniJSON.jsonDecode( json ) as Hashtable;
		}
	}
}
