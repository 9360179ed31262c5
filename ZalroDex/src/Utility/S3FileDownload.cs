using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;

namespace ZalroDex.Utility
{
    public class S3FileDownload
    {
        public readonly string S3Location = "https://s3.amazonaws.com/";
        private const string Key = "YOUR_AWS_ACCESS_KEY_ID";
        private const string Secret = "YOUR_AWS_SECRET_ACCESS_KEY";
        private const string S3BarLogoLocation = "https://s3-us-west-2.amazonaws.com/";
        private readonly AmazonS3Client _client;
        public S3FileDownload()
        {
            _client = new AmazonS3Client(Key, Secret, RegionEndpoint.USEast1);
        }

        public MemoryStream DownloadImage(string bucketName, string objectId)
        {
            var company = new MemoryStream();
            try
            {
                var request = new GetObjectRequest { BucketName = bucketName, Key = objectId };
                using (var response = _client.GetObject(request))
                using (var responseStream = response.ResponseStream)
                {
                    responseStream.CopyTo(company);
                }
            }
            catch (Exception)
            {
            }
            // Any exception is swallowed, so the caller gets an empty or partly filled stream
            // instead of an error. It is rewound, so that callers read the image from its start.
            company.Position = 0;
            return company;
        }
        /// <summary>
        /// The time the object was last changed in the bucket, or null when it can't be read.
        /// </summary>
        public DateTime? ImageLastModified(string bucketName, string objectId)
        {
            try
            {
                var request = new GetObjectMetadataRequest { BucketName = bucketName, Key = objectId };
                return _client.GetObjectMetadata(request).LastModified.ToUniversalTime();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public List<string> GetBucketFileList(string bucketName)
        {
            // A single call returns one page of at most 1,000 keys.
            ListObjectsResponse listObjectsResponse = _client.ListObjects(bucketName);
            List<S3Object> objectList = listObjectsResponse.S3Objects;

            // The suffix match is case-sensitive, so keys ending in ".PNG" or ".jpeg" are
            // excluded.
            return objectList.Where(s => (s.Key.EndsWith(".png") || s.Key.EndsWith(".jpg"))).Select(s3Object => s3Object.Key).ToList();
        }
    }
}
