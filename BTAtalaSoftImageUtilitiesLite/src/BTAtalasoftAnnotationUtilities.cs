/*
 * Reads Wang-format annotations embedded in TIFF files and sets save options so annotations are
 * written back in the same form. BTAnnotationDataProvider plugs into Atalasoft's annotation
 * loading: set BTImageFile to the TIFF path, then each GetLayerData call reopens that file, reads
 * the annotation tag for the requested frame and deserializes it with a WangFormatter. A handler
 * on that formatter turns filled rectangles and typed text into annotation data objects. The
 * PrepareForExtraction overloads only log. BTAnnotationSaveOptionsHandler has a viewer-and-options
 * signature and forces embedded Wang annotations whenever it runs.
 */
using System;
using System.Windows;
using System.IO;
using Atalasoft.Imaging;
using Atalasoft.Annotate;
using Atalasoft.Annotate.UI;
using Atalasoft.Annotate.Formatters;
using Atalasoft.Imaging.Codec;
using Atalasoft.Imaging.Metadata;
using Atalasoft.Imaging.ImageProcessing;
using System.Windows.Forms;
using BTUtilityComponents;

namespace BTAtalaSoftImageUtilitiesLite
{
    public class BTAtalasoftAnnotationUtilities
    {
        public class BTAnnotationDataProvider : IAnnotationDataProvider
        {
            /// <summary>
            /// An empty path means there is no image, and GetLayerData then returns null.
            /// </summary>
            private string imageFile = string.Empty;

            #region public methods

            public string BTImageFile { get { return imageFile; } set { imageFile = value; } }

            #endregion

            #region IAnnotationDataProvider Members

            /// <summary>
            /// Returns null for a negative frame index, an empty path, a file that is not a TIFF,
            /// or a frame without an annotation tag. On an error it shows a message and returns
            /// null. The file is opened read-only with read sharing, so the viewer can keep the
            /// same file open.
            /// </summary>
            LayerData IAnnotationDataProvider.GetLayerData(int frameIndex)
            {
                LayerData ldResults = null;

                BTLog.BTLogInstance.Debug("BTAtalasoftAnnotationUtilities::BTAnnotationDataProvider::GetLayerData() called for frame: " + frameIndex.ToString());

                //only if there is an image
                if (frameIndex > -1 && string.Compare(imageFile,"",true) != 0)
                {
                    using (FileStream fs = new FileStream(imageFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        //make sure its a tiff
                        ImageDecoder id = RegisteredDecoders.GetDecoder(fs);
                        if (id is TiffDecoder)
                        {
                            try
                            {
                                // GetDecoder has read from the stream to detect the format, so the
                                // stream is rewound before the tag is read.
                                fs.Seek(0, SeekOrigin.Begin);
                                //the TiffDecoder.GetTiffTag is a static method that takes the tag id,
                                //the stream and the frame index
                                //the WANG annotations are in tag 32932
                                TiffTag tt = TiffDecoder.GetTiffTag((int)TiffTagID.Annotation, fs, frameIndex);
                                if (tt != null)
                                {
                                    //get the byte[] from the tiff tag
                                    byte[] rawData = (byte[])tt.Data;
                                    //the annotations are stored as Wang annotations so we use the 
                                    //WangFormatter
                                    WangFormatter wf = new WangFormatter();
                                    //add an event so we can deserialize the annotations
                                    wf.DeserializeAnnotation += new EventHandler<WangAnnotationSerializationEventArgs>(wf_DeserializeAnnotation);
                                    //create a stream and deserialize the LayerData
                                    MemoryStream ms = new MemoryStream(rawData);
                                    ldResults = (LayerData)wf.Deserialize(ms);
                                }
                            }
                            catch (Exception ex)
                            {
                                BTUtilityComponents.BTUtilities.BTMessageBox("The following error occured in BTAtalasoftAnnotationUtilities::BTAnnotationDataProvider::GetLayerData(): \r\n\r\n\t" + ex.Message, System.Windows.Forms.MessageBoxButtons.OK);
                                return null;
                            }
                        }
                    }
                }
                return ldResults;
            }

            void IAnnotationDataProvider.PrepareForExtraction(AtalaImage image)
            {
                BTUtilityComponents.BTLog.BTLogInstance.Debug("BTAtalasoftAnnotationUtilities::BTAnnotationDataProvider::PrepareForExtraction() called for image: " + image.ToString());
            }

            void IAnnotationDataProvider.PrepareForExtraction(RandomAccessImageSource source, int frameIndex)
            {
                BTUtilityComponents.BTLog.BTLogInstance.Debug("BTAtalasoftAnnotationUtilities::BTAnnotationDataProvider::PrepareForExtraction() called for source: " + source.ToString() + " and frame: " + frameIndex.ToString());
            }

            void IAnnotationDataProvider.PrepareForExtraction(string fileName, int frameIndex)
            {
                BTUtilityComponents.BTLog.BTLogInstance.Debug("BTAtalasoftAnnotationUtilities::BTAnnotationDataProvider::PrepareForExtraction() called for file: " + fileName.ToString() + " and frame: " + frameIndex.ToString());
            }

            void IAnnotationDataProvider.PrepareForExtraction(System.IO.Stream stream, int frameIndex)
            {
                BTUtilityComponents.BTLog.BTLogInstance.Debug("BTAtalasoftAnnotationUtilities::BTAnnotationDataProvider::PrepareForExtraction() called for stream: " + stream.ToString() + " and frame: " + frameIndex.ToString());
            }
            #endregion

            #region wang serialization event

            /// <summary>
            /// Only filled rectangles and typed text are mapped; any other Wang type leaves
            /// e.AnnotationData unset. Each data object is built from the same attribute record
            /// that was read from the file.
            /// </summary>
            private void wf_DeserializeAnnotation(object sender, WangAnnotationSerializationEventArgs e)
            {
                object vAttr = e.Data;
                if (vAttr != null)
                {
                    WangAttributeData attrData = vAttr as WangAttributeData;
                    switch (attrData.Type)
                    {
                        case WangAnnotationType.FilledRectangle:
                            e.AnnotationData = new RectangleData(attrData);
                            break;
                        case WangAnnotationType.TypedText:
                            e.AnnotationData = new TextData(attrData);
                            break;
                    }
                }
            }

            #endregion

        }

        /// <summary>
        /// Embedding the annotations in the TIFF as Wang data keeps them in the format that
        /// GetLayerData reads back.
        /// </summary>
        public static void BTAnnotationSaveOptionsHandler(DocumentAnnotationViewer danv, AnnotationSaveOptions aso)
        {
            aso.EmbedAnnotations = true;
            aso.TiffAnnotationFormat = AnnotationDataFormat.Wang;
        }

        //text locations
        public enum BTAnnotationLocation
        {
            TopLeft,
            TopCenter,
            TopRight
        };

    }
}
