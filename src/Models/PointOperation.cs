/*
 * Plain record of one points operation: its ID, operation text, shop, time and points, the last
 * two as public fields.
 */
using System;

namespace Telvitra.Models
{
    public class PointOperation
    {

        public long Id { get; set; }

        public string Operation { get; set; }

        public string Shop { get; set; }

        public DateTime DateTime;

        public double Points;

    }
}
