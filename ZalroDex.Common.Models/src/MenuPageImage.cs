/*
 * Stores an uploaded image that some menus show as one of their pages, with its owner, URL, active
 * flag and edit trail. Two parallel lists say which menus show it and as which page.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// An image shown as a page of some menus: MenuPageToDisplayOn[i] is the page number on the
    /// menu MenusToDisplayOn[i].
    /// </summary>
    [BsonIgnoreExtraElements]
    public class MenuPageImage
    {
        /// <summary>
        /// Starts both parallel lists empty and equal in length, so a new image shows on no menu.
        /// </summary>
        public MenuPageImage()
        {
            MenusToDisplayOn = new List<string>();
            MenuPageToDisplayOn = new List<int>();
        }

        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string LocationId { get; set; }
        public string LocationName { get; set; }
        public string ImageName { get; set; }
        public string ImageUrl { get; set; }
        public bool Active { get; set; }
        /// <summary>
        /// Index i here pairs with index i of MenuPageToDisplayOn, so both lists must be added to,
        /// removed from and reordered together. For example, ["m1","m2"] with [1,3] makes the image
        /// page 1 of m1 and page 3 of m2.
        /// </summary>
        public List<string> MenusToDisplayOn { get; set; }
        public List<int> MenuPageToDisplayOn { get; set; }
        public DateTime DateAdded { get; set; }
        public DateTime DateUpdated { get; set; }
        public string UpdatedBy { get; set; }
    }
}
