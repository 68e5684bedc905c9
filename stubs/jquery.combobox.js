/* Stand-in for the jQuery combobox plugin, which no registry serves; written from its one caller,
   the start-up script of MyWebCtrls.ComboxTextBox: $(...).combobox(values, { showImage, imageUrl }). */
(function ($)
{
    $.fn.combobox = function (values, options)
    {
        options = options || {};
        return this.each(function ()
        {
            var box = $(this);
            var list = $('<ul class="combobox-list"></ul>').hide();
            $.each(values, function (i, value)
            {
                $('<li></li>').text(value).on('click', function ()
                {
                    box.val(value);
                    list.hide();
                }).appendTo(list);
            });
            box.wrap('<span class="combobox"></span>').after(list);
            box.on('click', function () { list.show(); });
            if (options.showImage)
            {
                $('<img class="combobox-button" alt="" />').attr('src', options.imageUrl)
                    .on('click', function () { list.toggle(); }).insertAfter(box);
            }
        });
    };
})(jQuery);
