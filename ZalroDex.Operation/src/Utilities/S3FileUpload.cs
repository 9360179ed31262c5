/*
 * Uploads local files to S3 as publicly readable objects and lists a bucket's image keys. The
 * default constructor uses the US East 1 region with the general host as URL base; the bar logo
 * constructor switches to US West 2 and its regional host. UploadFile returns a path-style URL
 * made of that base, the bucket name and the object key.
 */
using System.Collections.Generic;
using System.Linq;
using Amazon;
using Amazon.S3.Model;
using amazonS3 = Amazon.S3;

namespace ZalroDex.Operation.Utilities
{
  public class S3FileUpload
  {
    const string Key = "YOUR_AWS_ACCESS_KEY_ID";
    const string Secret = "YOUR_AWS_SECRET_ACCESS_KEY";

    const string s3BarLogoLocation = "https://s3-us-west-2.amazonaws.com/";

    private readonly amazonS3.AmazonS3Client _client;
    private readonly string S3Location = "https://s3.amazonaws.com/";

    public S3FileUpload()
    {
      _client = new Amazon.S3.AmazonS3Client(Key, Secret, RegionEndpoint.USEast1);
    }

    public S3FileUpload(bool isBarLogo)
    {
      if (isBarLogo)
      {
        S3Location = s3BarLogoLocation;
        _client = new Amazon.S3.AmazonS3Client(Key, Secret, RegionEndpoint.USWest2);
      }
      else
      {
        _client = new Amazon.S3.AmazonS3Client(Key, Secret, RegionEndpoint.USEast1);
      }
    }
    public string UploadFile(string fileName, string bucketName, string objectId)
    {
      var objectRequest = new PutObjectRequest
      {
        BucketName = bucketName,
        FilePath = fileName,
        Key = objectId,
        CannedACL = amazonS3.S3CannedACL.PublicRead
      };

      var response = _client.PutObject(objectRequest);

      // The URL is built from the inputs, not from the put response.
      var url = S3Location + bucketName + "/" + objectId;
      return url;
    }

    public List<string> GetBucketFileList(string bucketName)
    {
      var listObjectsRequest = new ListObjectsRequest { BucketName = bucketName };
      var objectList = new List<S3Object>();
      ListObjectsResponse listObjectsResponse;
      do
      {
        listObjectsResponse = _client.ListObjects(listObjectsRequest);
        objectList.AddRange(listObjectsResponse.S3Objects);
        if (listObjectsResponse.S3Objects.Count == 0) break;
        // Pages with Marker, using NextMarker when S3 supplies it and otherwise the last key of
        // this page. An empty page stops the loop.
        listObjectsRequest.Marker = string.IsNullOrEmpty(listObjectsResponse.NextMarker)
          ? listObjectsResponse.S3Objects.Last().Key
          : listObjectsResponse.NextMarker;
      } while (listObjectsResponse.IsTruncated == true);

      // Only keys ending in .png or .jpg are kept, compared case-sensitively.
      return objectList.Where(s => s.Key.EndsWith(".png") || s.Key.EndsWith(".jpg")).Select(s3Object => s3Object.Key).ToList();
    }
  }
}
