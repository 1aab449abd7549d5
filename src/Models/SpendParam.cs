/*
 * Adds nullable start and end dates to the inherited API key.
 */
using System;
using System.Web;

namespace Bratevik.WebApi.Models
{
    public class SpendParam : Param
    {
        public DateTime? SpendStartDate { get; set; }
        public DateTime? SpendEndDate { get; set; }
    }
}
