/*
 * Helpers for registration. Deflate compression turns mobile numbers and e-mail IDs into the byte
 * arrays that are stored and compared in the database. Other helpers add a typed state and city to
 * the master tables and store a new user's country.
 */
using System.IO;
using System.IO.Compression;
using System.Text;

namespace LORVETRO.GenericBL
{
    public static class GenericMethods
    {
        /// <summary>
        /// Deflates the text, as mobile numbers and e-mail IDs are stored
        /// </summary>
        public static byte[] Compress(string strValue)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(strValue);
            using (MemoryStream output = new MemoryStream())
            {
                // The deflate stream must be disposed before ToArray, because disposing writes its
                // final block. Reading output earlier would give incomplete data.
                using (DeflateStream deflate = new DeflateStream(output, CompressionMode.Compress))
                {
                    deflate.Write(bytes, 0, bytes.Length);
                }
                // Availability checks and the tests compare stored bytes with a fresh Compress of
                // the same text, so they rely on equal input giving equal output.
                return output.ToArray();
            }
        }

        public static string Decompress(byte[] value)
        {
            // Disposing the reader also disposes the deflate and memory streams it wraps.
            using (StreamReader reader = new StreamReader(new DeflateStream(new MemoryStream(value), CompressionMode.Decompress), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        public static void SaveOtherStateCityToMasters(string strState, string strCity)
        {
            string strConn = GenericConfigManager.WEBADMIN_CONN_STRING;
            // The state goes in first so that the city insert below can look up its state_id. ON
            // CONFLICT DO NOTHING turns a conflicting insert into no row instead of an error.
            DataAccess.ExecuteNonQuery(strConn, "INSERT INTO state_master (state_name) VALUES (@p0) ON CONFLICT DO NOTHING", strState);
            // The city takes its state_id from the state name. If no state row has that name, the
            // SELECT yields nothing and no city is added.
            DataAccess.ExecuteNonQuery(strConn, "INSERT INTO city_master (state_id, city_name) SELECT state_id, @p1 FROM state_master WHERE state_name = @p0 ON CONFLICT DO NOTHING", strState, strCity);
        }

        /// <summary>
        /// Mode A adds the user's country
        /// </summary>
        public static void SaveCountryForUser(string strRegistrationId, string strCountryCode, string strMode)
        {
            if (strMode == "A")
            {
                DataAccess.ExecuteNonQuery(GenericConfigManager.WEBADMIN_CONN_STRING, "INSERT INTO user_country (registration_id, country_code) VALUES (@p0, @p1)", strRegistrationId, strCountryCode);
            }
        }
    }
}
