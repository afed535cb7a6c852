/*
 * Result holder for business calls. Messages starts as an empty list, so callers can add to it
 * without a null check.
 */
using System.Collections.Generic;
using System.Data;

namespace LORVETRO.GenericBL
{
    public class GenericResponse
    {
        public bool ResponseStatus { get; set; }
        public DataSet ResponseDataset { get; set; }
        public List<string> Messages { get; set; } = new List<string>();
        public int ResponseCode { get; set; }
    }
}
