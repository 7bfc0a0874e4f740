/*
 * JSON model of an organization record, plus a smaller DTO built from it. Organization binds each
 * property by its JSON key through Newtonsoft attributes. Properties typed as object keep whatever
 * JSON value arrives, without conversion, and nullable properties accept absent or null values.
 * OrganizationDto copies the iiko identifier, name, Inn and the three fiscal time tables out of a
 * deserialized Organization. It has no JSON attributes of its own.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Clients.Ixtano.Models
{
    public sealed class Organization
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        /// <summary>
        /// This Guid, not the integer Id above, becomes OrganizationDto.Id.
        /// </summary>
        [JsonProperty("iikoId")]
        public Guid IikoId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("orderItemCommentEnabled")]
        public int OrderItemCommentEnabled { get; set; }

        [JsonProperty("defaultCallCenterPaymentTypeId")]
        public Guid DefaultCallCenterPaymentTypeId { get; set; }

        [JsonProperty("deliveryServiceType")]
        public string DeliveryServiceType { get; set; }

        [JsonProperty("deliveryCityIds")]
        public List<Guid> DeliveryCityIds { get; set; }

        [JsonProperty("defaultDeliveryCityId")]
        public Guid DefaultDeliveryCityId { get; set; }

        [JsonProperty("marketingSourceRequiredInDelivery")]
        public int MarketingSourceRequiredInDelivery { get; set; }

        [JsonProperty("countryPhoneCode")]
        public string CountryPhoneCode { get; set; }

        [JsonProperty("currencyIsoName")]
        public string CurrencyIsoName { get; set; }

        [JsonProperty("currencyMinimumDenomination")]
        public int CurrencyMinimumDenomination { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("restaurantAddress")]
        public string RestaurantAddress { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }

        [JsonProperty("longitude")]
        public double Longitude { get; set; }

        [JsonProperty("latitude")]
        public double Latitude { get; set; }

        [JsonProperty("image")]
        public string Image { get; set; }

        [JsonProperty("title")]
        public Translation Title { get; set; }

        [JsonProperty("desc")]
        public Translation Desc { get; set; }

        [JsonProperty("attendance")]
        public bool? Attendance { get; set; }

        [JsonProperty("wifi")]
        public bool? Wifi { get; set; }

        [JsonProperty("kidsZone")]
        public bool? KidsZone { get; set; }

        /// <summary>
        /// Each fiscal-time table is a TimeInterval holding string lists per weekday.
        /// </summary>
        [JsonProperty("deliveryFiscalTimes")]
        public TimeInterval DeliveryFiscalTimes { get; set; }

        [JsonProperty("pickUpFiscalTimes")]
        public TimeInterval PickUpFiscalTimes { get; set; }

        [JsonProperty("dineInFiscalTimes")]
        public TimeInterval DineInFiscalTimes { get; set; }

        /// <summary>
        /// These untyped properties hold the raw deserialized value, so callers must check its
        /// runtime type before use.
        /// </summary>
        [JsonProperty("dayFrom")]
        public object DayFrom { get; set; }

        [JsonProperty("dayTo")]
        public object DayTo { get; set; }

        [JsonProperty("nightFrom")]
        public object NightFrom { get; set; }

        [JsonProperty("nightTo")]
        public object NightTo { get; set; }

        [JsonProperty("dayZone")]
        public object DayZone { get; set; }

        [JsonProperty("nightZone")]
        public object NightZone { get; set; }

        [JsonProperty("inn")]
        public string Inn { get; set; }

        /// <summary>
        /// These timestamps use snake_case keys, unlike the camelCase keys above; missing values
        /// stay null.
        /// </summary>
        [JsonProperty("deleted_at")]
        public DateTime? DeletedAt { get; set; }

        [JsonProperty("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonProperty("updated_at")]
        public DateTime? UpdatedAt { get; set; }

        [JsonProperty("movedOrganizationId")]
        public object MovedOrganizationId { get; set; }

        [JsonProperty("reasonMessage")]
        public object ReasonMessage { get; set; }

        [JsonProperty("organizationMode")]
        public object OrganizationMode { get; set; }

        [JsonProperty("zone")]
        public object Zone { get; set; }
    }

    public sealed class OrganizationDto
    {
        public Guid Id { get; set; }
        
        public string Name { get; set; }
        
        public string Inn { get; set; }
        
        public TimeInterval DeliveryFiscalTimes { get; set; }
        
        public TimeInterval PickUpFiscalTimes { get; set; }
        
        public TimeInterval DineInFiscalTimes { get; set; }
        
        /// <summary>
        /// A null organization throws NullReferenceException on the first member access. The fiscal
        /// tables are copied as references, so changes to them show through both objects.
        /// </summary>
        public OrganizationDto(Organization organization)
        {
            Id = organization.IikoId;
            Inn = organization.Inn;
            Name = organization.Name;
            DeliveryFiscalTimes = organization.DeliveryFiscalTimes;
            DineInFiscalTimes = organization.DineInFiscalTimes;
            PickUpFiscalTimes = organization.PickUpFiscalTimes;
        }
    }
}
