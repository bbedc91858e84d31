using Microsoft.CSharp.RuntimeBinder;

namespace LORVIVIO.Interop.Adobe.Photoshop
{
    /// <summary>
    /// Represents a channel object. Check out Channels for more info
    /// </summary>
    public sealed class Channel : ComWrapper
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Channel"/> class.
        /// </summary>
        /// <param name="channelComObject">The com object this wrapper wraps around</param>
        public Channel(object channelComObject)
            : base(channelComObject)
        {
        }

        #region Properties

        /// <summary>
        /// Gets or sets the name of the Channel.
        /// </summary>
        public string Name
        {
            // Bound at run time through dynamic, so a missing member or a wrong type surfaces as a
            // RuntimeBinderException only when this runs.
            get { return m_comObject.Name; }
            set { m_comObject.Name = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating Whether the channel is visible or not
        /// </summary>
        public bool Visible
        {
            get { return m_comObject.Visible; }
            set { m_comObject.Visible = value; }
        }

        #endregion
    }

    /// <summary>
    /// Represents a collection of Channel objects
    /// </summary>
    public sealed class Channels : System.Collections.Generic.List<Channel>
    {
        #region Fields

        private object m_comObject;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Channels"/> class.
        /// </summary>
        /// <param name="channelsComObject">The channels com object.</param>
        public Channels(object channelsComObject)
        {
            m_comObject = channelsComObject;
            // The list is a snapshot taken here; channels added or removed in the document
            // afterwards are not reflected unless done through Add().
            foreach (var channel in (dynamic)channelsComObject)
            {
                // Each element gets its own wrapper, so two Channels built from the same document
                // hold distinct Channel instances for one channel.
                Add(new Channel(channel));
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the com object.
        /// </summary>
        /// <value>The com object.</value>
        public object ComObject
        {
            get { return m_comObject; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a new channel to the collection.
        /// </summary>
        /// <returns>the added channel.</returns>
        public Channel Add()
        {
            // The COM collection creates the channel first, then the wrapper is appended so the
            // list order matches creation order.
            Channel channel = new Channel(
                ((dynamic)m_comObject).Add());
            // Calls the inherited List.Add(Channel) overload, not this parameterless method.
            this.Add(channel);
            return channel;
        }

        #endregion
    }
}
