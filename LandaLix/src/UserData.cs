/*
 * Holds a user name and password pair. GetMD5 hashes a string into a 16-byte MD5 digest.
 */
using System.Text;
using System.Security.Cryptography;

namespace LandaLix
{
    public class UserData
    {
        public string Name { get; set; }
        
        public string Passsword { get; set; }

        public UserData()
        {

        }

        public UserData(string name, string password)
        {
            this.Name = name;
            this.Passsword = password;
        }
        
        public static byte[] GetMD5(string s)
        {
            MD5 md5 = MD5.Create();
            // Encoding.ASCII replaces each non-ASCII character with '?' before hashing.
            byte[] input = Encoding.ASCII.GetBytes(s);
            byte[] hash = md5.ComputeHash(input);
            
            return hash;
        }
    }
}
