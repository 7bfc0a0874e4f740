/*
 * JSON model of a product and a DTO with value equality. Product maps iiko-prefixed JSON keys to
 * shorter property names. ProductDto copies five of them, renaming ClassCode to Ikpu and Barcode
 * to PackageCode.
 */
using System;
using Newtonsoft.Json;

namespace Clients.Ixtano.Models
{
    public sealed class Product
    {
        [JsonProperty("IikoProductId")]
        public Guid ProductId { get; set; }

        [JsonProperty("IikoProductParentId")]
        public Guid? ParentId { get; set; }

        [JsonProperty("iikoNumber")]
        public string Number { get; set; }

        [JsonProperty("iikoCode")]
        public string Code { get; set; }

        [JsonProperty("iikoName")]
        public string Name { get; set; }

        [JsonProperty("iikoProductType")]
        public string ProductType { get; set; }

        [JsonProperty("iikoCookingPlaceType")]
        public string CookingPlaceType { get; set; }

        [JsonProperty("iikoMainUnit")]
        public string MainUnit { get; set; }

        [JsonProperty("iikoProductCategoryName")]
        public string CategoryName { get; set; }

        [JsonProperty("classCode")]
        public string ClassCode { get; set; }

        [JsonProperty("barcode")]
        public string Barcode { get; set; }

        [JsonProperty("units")]
        public string Units { get; set; }
    }

    public sealed class ProductDto
    {
        public Guid Id { get; set; }
        
        public string Ikpu { get; set; }
        
        public string PackageCode { get; set; }
        
        public string Name { get; set; }
        
        public string Units { get; set; }

        /// <summary>
        /// A null item throws NullReferenceException on the first member access.
        /// </summary>
        public ProductDto(Product item)
        {
            Id = item.ProductId;
            Ikpu = item.ClassCode;
            Name = item.Name;
            PackageCode = item.Barcode;
            Units = item.Units;
        }
        
        /// <summary>
        /// Equality and hashing both use Id, Name, Ikpu and PackageCode but not Units. Two DTOs
        /// that differ only in Units therefore compare equal and hash alike, which keeps them
        /// consistent in hash sets and Distinct.
        /// </summary>
        public override bool Equals(object obj) => Equals(obj as ProductDto);
        
        public override int GetHashCode() => HashCode.Combine(Id, Name, Ikpu, PackageCode);

        /// <summary>
        /// A null or non-ProductDto argument arrives here as null and yields false.
        /// </summary>
        private bool Equals(ProductDto that)
        {
            return that != null &&
                   object.Equals(Id, that.Id) &&
                   Ikpu == that.Ikpu &&
                   PackageCode == that.PackageCode &&
                   Name == that.Name;
        }
    }
}
