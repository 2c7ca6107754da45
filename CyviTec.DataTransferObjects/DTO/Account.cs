/*
 * Holds an account's id, account number, mail address and the integer ids of its favorite
 * parkings.
 */
using System.Collections.Generic;

namespace CyviTec.DataTransferObjects.DTO
{
    public class Account
    {
        public int Id { get; set; }
        public string AccountNumber { get; set; }
        public string Mail { get; set; }
        public IList<int> FavoriteParkings { get; set; }

    }
}
