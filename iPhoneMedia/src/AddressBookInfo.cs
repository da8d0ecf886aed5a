/*
 * Holds one postal address as a plain mutable object. Each property reads or writes its backing
 * field with no validation or conversion. Label starts as an empty string, the other strings are
 * null until set, and the integer and enum fields start at zero.
 */
namespace iPhoneMedia
    {
    public class AddressBookInfo
        {
      private string street;

      private string key;

      private string countrycode;

      private string country;

      private string provinces;

      private string city;

      private string zipCode;

      /// <summary>
      /// AddressType and IosAddressType are stored separately, so setting one never changes the
      /// other, and no mapping between them is done here.
      /// </summary>
      private int addressType;

      private int iosaddressType;

      private LabelType iostype;

      private string label = string.Empty;

      /// <summary>
      /// ChangeType is stored only, and nothing in this class sets it.
      /// </summary>
      private ChangeType changeType;

      public string Street
      {
        get
        {
          return this.street;
        }

        set
        {
          this.street = value;
        }
      }

      public string Key
      {
        get
        {
          return this.key;
        }

        set
        {
          this.key = value;
        }
      }

      public string Countrycode
      {
        get
        {
          return this.countrycode;
        }

        set
        {
          this.countrycode = value;
        }
      }

      public string Country
      {
        get
        {
          return this.country;
        }

        set
        {
          this.country = value;
        }
      }

      public string Provinces
      {
        get
        {
          return this.provinces;
        }

        set
        {
          this.provinces = value;
        }
      }

      public string City
      {
        get
        {
          return this.city;
        }

        set
        {
          this.city = value;
        }
      }

      public string ZipCode
      {
        get
        {
          return this.zipCode;
        }

        set
        {
          this.zipCode = value;
        }
      }

      public int AddressType
      {
        get
        {
          return this.addressType;
        }

        set
        {
          this.addressType = value;
        }
      }

      public int IosAddressType
      {
        get { return this.iosaddressType; }
        set { this.iosaddressType = value; }
      }


      public LabelType LabelType
      {
        get { return this.iostype; }
        set { this.iostype = value; }
      }



      /// <summary>
      /// Unlike the other strings, Label reads as string.Empty rather than null before it is first
      /// assigned.
      /// </summary>
      public string Label
      {
        get { return this.label; }
        set { this.label = value; }
      }

      public ChangeType ChangeType
      {
        get { return this.changeType; }
        set { this.changeType = value; }
      }
        }
    }
