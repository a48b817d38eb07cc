/*
 * Profile and tokens of the signed-in user, filled from identity claims during login and passed on
 * to Firebase sign-in.
 */
using System.Collections.Generic;
using Xamarin.Essentials;

namespace ClinicalGuidelines.Models
{
    public class GuidelinesUser
    {
        public string AptifyUserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Suffix { get; set; }
        public string Credentials { get; set; }
        public string MemberType { get; set; }
        public string MemberCategory { get; set; }
        public List<string> Roles { get; set; }

        public string IdentityRefreshToken { get; set; }
        public string FirestoreRefreshToken { get; set; }

        public GuidelinesUser()
        {
            // Starts non-null so the login code can add roles without creating the list.
            Roles = new List<string>();
        }
    }
}
